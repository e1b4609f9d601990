/*
 * Tests the main window by calling its private event handlers by name through reflection, against
 * the SQLite files that the base class seeds in a fresh folder. Each test calls a handler, such as
 * load or the connect click, with the window as sender and then reads its controls back by field
 * name. The connect handler must run first, because the table lists stay empty until it does.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DataExchanger.Tests
{
	/// <summary>
	/// The window's start, connect and choose-tables steps, through its own handlers. Paths that
	/// end in a message box are left to the engine's tests.
	/// </summary>
	public class FrmMainTests : StandInDatabases
	{
		/// <summary>
		/// xUnit creates a new instance of the test class for each test, so every test gets a new
		/// window.
		/// </summary>
		private readonly FrmMain form = new FrmMain();

		public FrmMainTests() : base("DataExchanger.config")
		{
		}

		private T Control<T>(string name)
		{
			// The lookup returns null if no private instance field has that name, and the cast
			// then throws; the cast also throws if the control is of another type.
			return (T)typeof(FrmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private void Handle(string handler, EventArgs args = null)
		{
			// The window is the sender, and an empty EventArgs stands in when none is given, which
			// fits the (object, EventArgs) shape of a handler.
			typeof(FrmMain).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, args ?? EventArgs.Empty });
		}

		/// <summary>
		/// What a key press gives the list: the press itself, which toggles the selected item's
		/// check, then the key's release.
		/// </summary>
		private static void PressSpace(CheckedListBox list)
		{
			// OnKeyPress and OnKeyUp are protected members of Control, so only reflection can
			// reach them from here.
			typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new KeyPressEventArgs(' ') });
			typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new KeyEventArgs(Keys.Space) });
		}

		[Fact]
		public void StartShowsTheIconAndTheVersion()
		{
			Handle("FrmMain_Load");

			Assert.NotNull(form.Icon);
			Assert.Equal("DataExchanger V" + typeof(FrmMain).Assembly.GetName().Version, Control<StatusBarPanel>("statVersion").Text);
		}

		[Fact]
		public void ConnectListsTheUserTablesOfBothDatabases()
		{
			Handle("btnBound_Click");

			Assert.Equal("Data Source=left.db", Control<ComboBox>("comLeftData").Text);
			Assert.Equal("Data Source=right.db", Control<ComboBox>("comRightData").Text);
			// Each list holds only the seeded user tables: Customers from left.db and EMP from
			// right.db.
			Assert.Equal(new object[] { "Customers" }, Control<CheckedListBox>("listLeftTables").Items.Cast());
			Assert.Equal(new object[] { "EMP" }, Control<CheckedListBox>("listRightTables").Items.Cast());
			Assert.True(Control<Button>("btnScriptLeft").Enabled);
			Assert.True(Control<Button>("btnScriptRight").Enabled);
		}

		[Fact]
		public void SelectAllChecksEveryTableAndADirectionIsEnabledOnlyWhileItsSideHasOne()
		{
			// A second table on the left means select-all must check two items: Customers and
			// Orders.
			Execute(SqlServer, "CREATE TABLE Orders (Id int)");
			Handle("btnBound_Click");
			CheckedListBox left = Control<CheckedListBox>("listLeftTables");

			Control<CheckBox>("chkLeftAll").Checked = true;
			Assert.Equal(2, left.CheckedItems.Count);
			Assert.True(Control<Button>("btnToRight").Enabled);
			Assert.False(Control<Button>("btnToLeft").Enabled);

			Control<CheckBox>("chkRightAll").Checked = true;
			// The right side is checked first, so once the left is cleared only the toward-left
			// button stays enabled.
			Control<CheckBox>("chkLeftAll").Checked = false;
			Assert.Empty(left.CheckedItems);
			Assert.False(Control<Button>("btnToRight").Enabled);
			Assert.True(Control<Button>("btnToLeft").Enabled);
		}

		[Fact]
		public void TheSpaceKeyRecomputesTheDirectionButtons()
		{
			Handle("btnBound_Click");
			CheckedListBox right = Control<CheckedListBox>("listRightTables");
			// The press toggles the selected item, so the first and only table is selected before
			// it.
			right.SelectedIndex = 0;

			PressSpace(right);
			Assert.Equal(1, right.CheckedItems.Count);
			Assert.True(Control<Button>("btnToLeft").Enabled);
		}

		[Fact]
		public void ACopyStillRunningTouchesNothingOfAClosedWindow()
		{
			form.Show();
			form.Close();
			Exception error = null;
			// The handler runs on another thread, as a copy still running would call it. Any
			// exception is caught and stored so the assertion can check it on the test's thread.
			Thread worker = new Thread(delegate()
			{
				try { Handle("ex_OnInserted", new ExchangeEventArgs(1)); }
				catch (Exception e) { error = e; }
			});
			worker.Start();
			worker.Join();

			Assert.Null(error);
		}
	}

	internal static class ItemsExtension
	{
		public static object[] Cast(this CheckedListBox.ObjectCollection items)
		{
			// CopyTo gives a plain object[], which Assert.Equal compares item by item.
			object[] array = new object[items.Count];
			items.CopyTo(array, 0);
			return array;
		}
	}
}
