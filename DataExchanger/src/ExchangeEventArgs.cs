/*
 * Event data carrying how many rows have been inserted into the current table.
 */
using System;

namespace DataExchanger
{
	public class ExchangeEventArgs : EventArgs
	{
		private int num = 0;

		public ExchangeEventArgs(int num)
		{
			this.num = num;
		}

		public int Num
		{
			get{return num;}
		}
	}
}
