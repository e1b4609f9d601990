namespace DataExchanger
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// SqlServer类型的数据库
        /// </summary>
        SqlServer=0,
        /// <summary>
        /// Oracle类型的数据库
        /// </summary>
        Oracle
    }
}
