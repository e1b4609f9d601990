using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DataExchanger.Tests
{
	/// <summary>
	/// The window's start, connect and choose-tables jobs, through its own handlers. Paths that
	/// end in a message box are left to the engine's tests.
	/// </summary>
	public class FrmMainTests : StandInDatabases
	{
		private readonly FrmMain form = new FrmMain();

		public FrmMainTests() : base("DataExchanger.config")
		{
		}

		private T Control<T>(string name)
		{
			return (T)typeof(FrmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private void Handle(string handler)
		{
			typeof(FrmMain).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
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
			Assert.Equal(new object[] { "Customers" }, Control<CheckedListBox>("listLeftTables").Items.Cast());
			Assert.Equal(new object[] { "EMP" }, Control<CheckedListBox>("listRightTables").Items.Cast());
			Assert.True(Control<Button>("btnScriptLeft").Enabled);
			Assert.True(Control<Button>("btnScriptRight").Enabled);
		}

		[Fact]
		public void SelectAllChecksEveryTableAndADirectionIsEnabledOnlyWhileItsSideHasOne()
		{
			Execute(SqlServer, "CREATE TABLE Orders (Id int)");
			Handle("btnBound_Click");
			CheckedListBox left = Control<CheckedListBox>("listLeftTables");

			Control<CheckBox>("chkLeftAll").Checked = true;
			Assert.Equal(2, left.CheckedItems.Count);
			Assert.True(Control<Button>("btnToRight").Enabled);
			Assert.False(Control<Button>("btnToLeft").Enabled);

			Control<CheckBox>("chkRightAll").Checked = true;
			Control<CheckBox>("chkLeftAll").Checked = false;
			Assert.Empty(left.CheckedItems);
			Assert.False(Control<Button>("btnToRight").Enabled);
			Assert.True(Control<Button>("btnToLeft").Enabled);
		}
	}

	internal static class ItemsExtension
	{
		public static object[] Cast(this CheckedListBox.ObjectCollection items)
		{
			object[] array = new object[items.Count];
			items.CopyTo(array, 0);
			return array;
		}
	}
}
