/*
 * Lets callers read and replace ColumnType entries either by their type name or by their integer
 * position.
 */
namespace DataExchanger.Configuration
{
    public interface IColumnTypeCollection
    {
        /// <summary>
        /// 以名称指定项目的索引器。
        /// </summary>
        ColumnType this[string type] { get; set; }
        /// <summary>
        /// 以索引指定项目的索引器。
        /// </summary>
        ColumnType this[int index] { get; set; }
    }
}
