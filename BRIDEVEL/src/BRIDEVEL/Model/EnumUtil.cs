namespace BRIDEVEL.Model
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// 微软数据库
        /// </summary>
        SqlServer = 0,
        /// <summary>
        /// 甲骨文数据库
        /// </summary>
        Oracle =1,
    }

    public enum WenShuType
    {
        /// <summary>
        /// 刑事
        /// </summary>
        XingShi = 0,
        /// <summary>
        /// 行政
        /// </summary>
        XingZheng = 1,
    }
}
