using System;
using DataExchange;

namespace BRIDEVEL.Example
{
	/// <summary>
	/// Copies the tables named on the command line from LeftDatabase to RightDatabase with the
	/// library's Exchange, every row and the source's indexes, then prints the copy's log.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine("usage: BridevelExample TABLE [TABLE ...]");
				return 2;
			}
			Exchange exchange = new Exchange();
			exchange.LeftTables = args;
			exchange.MaxLine = -1;
			exchange.IsCreateIndex = true;
			exchange.OnStart += delegate { Console.WriteLine("Copying " + exchange.NumberForTables + " table(s)"); };
			exchange.OnInserted += delegate(object sender, ExchangeEventArgs e) { Console.Write("\rtable " + exchange.NumberForNow + ": " + e.Num + " row(s)"); };
			exchange.OnStop += delegate { Console.WriteLine(); };
			exchange.LeftToRight();
			Console.WriteLine(exchange.Logs);
			return 0;
		}
	}
}
