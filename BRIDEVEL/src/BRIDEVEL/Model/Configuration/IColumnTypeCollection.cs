/*
 * Lets callers get or replace column types by type name or position.
 */
namespace BRIDEVEL.Model.Configuration
{
	public interface IColumnTypeCollection
	{
        ColumnType this[string type] { get; set; }
        ColumnType this[int index] { get; set; }
	}
}
