namespace DataExchanger
{
    /// <summary>
    /// Document kinds; the opening text describes two, criminal and administrative.
    /// </summary>
    public enum WenShuType
    {
        /// <summary>
        /// Implicitly 0, the first member.
        /// </summary>
        XingShi,
        XingZheng
    }
}
