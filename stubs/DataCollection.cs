// Stand-in for Enterprise Library 1.x's Microsoft.Practices.EnterpriseLibrary.Common.DataCollection,
// which no registry serves: a keyed collection of values over NameObjectCollectionBase (whose
// protected BaseAdd, BaseGet and BaseSet the derived collections call), with CopyTo for the values.
using System;
using System.Collections.Specialized;

namespace Microsoft.Practices.EnterpriseLibrary.Common
{
	public abstract class DataCollection : NameObjectCollectionBase
	{
		/// <summary>
		/// Copies the values, in the order they were added, into array from index on.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			for (int i = 0; i < Count; i++)
				array.SetValue(BaseGet(i), index + i);
		}
	}
}
