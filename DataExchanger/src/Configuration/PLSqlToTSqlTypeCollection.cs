using System;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Common;

namespace DataExchanger.Configuration
{
	/// <summary>
	/// 处理 从PLSQL转为TSQL 的数据类型映射表
	/// </summary>
	[Serializable]
	public class PLSqlToTSqlTypeCollection :  DataCollection ,IColumnTypeCollection
	{
	#region Implements methods 
		/// <summary>
		/// Keyed by the PL/SQL name, since lookups use the Oracle source type name.
		/// </summary>
		public void Add(ColumnType columnType)
		{
			base.BaseAdd(columnType.PLSql,columnType);
		}

		/// <summary>
		/// To be used in act of add a element while deserialize
		/// each ConfigurationSection object.
		/// </summary>
		/// <param name="parameter"><see cref="ColumnType"/> object.</param>
		public  void Add(object parameter)
		{
			Add((ColumnType)parameter);
            
		}
		#region IBuildParameter 成员

		public ColumnType this[int index]
		{
			get
			{
				return (ColumnType)base.BaseGet(index);
			}
			set
			{
				base.BaseSet(index,value);
			}
		}


		#endregion

		#region IColumnTypeCollection 成员

		public void CopyTo(ColumnType[] array, int index)
		{
			base.CopyTo(array,index);
		}


		#endregion
		/// <summary>
		/// Unknown types fall back to the "varchar2" entry; if that entry is missing as well, the
		/// result is null.
		/// </summary>
		public ColumnType this[string  type]
		{
			get
			{
				//数据库中转换为目标类型关系
				//默认为VARCHAR2
				ColumnType colType = base.BaseGet(type) as ColumnType;
				if(colType == null)
					return base.BaseGet("varchar2") as ColumnType;
				else
					return colType;

			}
			set
			{
				base.BaseSet(type,value);
			}
		}
		#endregion
	}
}
