namespace DataExchanger
{
    /// <summary>
    /// Document kinds: XingShi is criminal, XingZheng administrative.
    /// </summary>
    public enum WenShuType
    {
        XingShi,
        XingZheng
    }
}
