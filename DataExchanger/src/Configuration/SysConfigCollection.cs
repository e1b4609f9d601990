/*
 * A keyed collection of SysConfig entries built on the Enterprise Library DataCollection, readable
 * by position or by key.
 */
using System;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Common;

namespace DataExchanger.Configuration
{
	[Serializable]
	public class SysConfigCollection : DataCollection
	{
		/// <summary>
		/// The entry's Key becomes the lookup key used by the string indexer.
		/// </summary>
		public void Add(SysConfig sysConfig)
		{
			base.BaseAdd(sysConfig.Key,sysConfig);
		}
		/// <summary>
		/// To be used in act of add a element while deserialize
		/// each ConfigurationSection object.
		/// </summary>
		/// <param name="parameter"><see cref="SysConfig"/> object.</param>
		public  void Add(object parameter)
		{
			// Any argument that is not a SysConfig makes the cast throw InvalidCastException
			// before anything is added.
			Add((SysConfig)parameter);
            
		}
		#region IBuildParameter 成员

		public SysConfig this[int index]
		{
			get
			{
				return (SysConfig)base.BaseGet(index);
			}
			set
			{
				base.BaseSet(index,value);
			}
		}


		#endregion

		public SysConfig this[string  type]
		{
			get
			{
				SysConfig sysConfig = base.BaseGet(type) as SysConfig;
				if(sysConfig == null)
					return base.BaseGet("varchar") as SysConfig;
				else
					return sysConfig;
			}
			set
			{
				base.BaseSet(type,value);
			}
		}

		#region IColumnTypeCollection 成员

		/// <summary>
		/// Copies entries into the caller's array, starting at index, through the base collection.
		/// </summary>
		public void CopyTo(SysConfig[] array, int index)
		{
			base.CopyTo(array,index);
		}


		#endregion


		
	}
}
