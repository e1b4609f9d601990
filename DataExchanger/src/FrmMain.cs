/*
 * Connects to two databases configured as "LeftDatabase" and "RightDatabase", lists the user
 * tables of each in a checklist, and copies the checked tables in either direction through an
 * Exchange object. The connect button fills both lists, checking items enables the matching
 * direction button, and a direction button reads the options, builds a new Exchange and runs the
 * copy on a background thread. Exchange reports start, inserted rows and stop through events
 * raised on that thread, and each handler re-runs itself on the window's thread. While a copy
 * runs, a 500 ms timer pulls the log text and the progress counts from the same Exchange. The ex
 * field is shared by the window's thread and the worker, and it stays null until a copy has been
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DataExchanger.Configuration;
using System.Threading;
using System.Reflection;
using System.Data.Common;

namespace DataExchanger
{
    /// <summary>
    /// Main window: it holds the options, the two table lists and the current Exchange, and it
    /// reflects that Exchange's progress.
    /// </summary>
    public class FrmMain : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox gropLeft;
        private System.Windows.Forms.GroupBox gropRight;
        private System.Windows.Forms.Button btnToRight;
        private System.Windows.Forms.Button btnToLeft;
        private System.Windows.Forms.CheckedListBox listRightTables;
        private System.Windows.Forms.CheckedListBox listLeftTables;
        private System.Windows.Forms.ComboBox comLeftData;
        private System.Windows.Forms.ComboBox comRightData;
        private System.Windows.Forms.ToolTip tipMain;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnBound;
        private System.Windows.Forms.Button btnWriteConfig;
        private System.Windows.Forms.TextBox txtLogs;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Timer timLog;
        private System.Windows.Forms.CheckBox chkIsDel;
        private System.Windows.Forms.CheckBox chkLeftAll;
        private System.Windows.Forms.CheckBox chkRightAll;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnScriptLeft;
        private System.Windows.Forms.Button btnScriptRight;
        private System.Windows.Forms.TextBox txtMaxLine;
        private System.Windows.Forms.ProgressBar proState;
        private System.Windows.Forms.CheckBox chkIsIndex;
        private System.Windows.Forms.StatusBarPanel statVersion;
        private System.Windows.Forms.StatusBarPanel statState;
        private System.Windows.Forms.StatusBarPanel statNum;
        private System.Windows.Forms.StatusBar stateMain;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Replaced by every confirmed copy in beginData and read by the worker, the timer and the
        /// stop button, so it always refers to the most recent copy.
        /// </summary>
        private Exchange ex;

        public FrmMain()
        {
            // Windows 窗体设计器支持所必需的
            InitializeComponent();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmMain));
			this.gropLeft = new System.Windows.Forms.GroupBox();
			this.btnScriptLeft = new System.Windows.Forms.Button();
			this.chkLeftAll = new System.Windows.Forms.CheckBox();
			this.comLeftData = new System.Windows.Forms.ComboBox();
			this.listLeftTables = new System.Windows.Forms.CheckedListBox();
			this.gropRight = new System.Windows.Forms.GroupBox();
			this.btnScriptRight = new System.Windows.Forms.Button();
			this.chkRightAll = new System.Windows.Forms.CheckBox();
			this.comRightData = new System.Windows.Forms.ComboBox();
			this.listRightTables = new System.Windows.Forms.CheckedListBox();
			this.btnToRight = new System.Windows.Forms.Button();
			this.btnToLeft = new System.Windows.Forms.Button();
			this.tipMain = new System.Windows.Forms.ToolTip(this.components);
			this.chkIsDel = new System.Windows.Forms.CheckBox();
			this.txtMaxLine = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.chkIsIndex = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnBound = new System.Windows.Forms.Button();
			this.btnWriteConfig = new System.Windows.Forms.Button();
			this.txtLogs = new System.Windows.Forms.TextBox();
			this.btnStop = new System.Windows.Forms.Button();
			this.timLog = new System.Windows.Forms.Timer(this.components);
			this.proState = new System.Windows.Forms.ProgressBar();
			this.stateMain = new System.Windows.Forms.StatusBar();
			this.statVersion = new System.Windows.Forms.StatusBarPanel();
			this.statState = new System.Windows.Forms.StatusBarPanel();
			this.statNum = new System.Windows.Forms.StatusBarPanel();
			this.gropLeft.SuspendLayout();
			this.gropRight.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statVersion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statState)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statNum)).BeginInit();
			this.SuspendLayout();
			// 
			// gropLeft
			// 
			this.gropLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.gropLeft.Controls.Add(this.btnScriptLeft);
			this.gropLeft.Controls.Add(this.chkLeftAll);
			this.gropLeft.Controls.Add(this.comLeftData);
			this.gropLeft.Controls.Add(this.listLeftTables);
			this.gropLeft.Location = new System.Drawing.Point(16, 69);
			this.gropLeft.Name = "gropLeft";
			this.gropLeft.Size = new System.Drawing.Size(304, 368);
			this.gropLeft.TabIndex = 0;
			this.gropLeft.TabStop = false;
			this.gropLeft.Text = "LeftDatabase";
			// 
			// btnScriptLeft
			// 
			this.btnScriptLeft.Enabled = false;
			this.btnScriptLeft.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnScriptLeft.Location = new System.Drawing.Point(104, 336);
			this.btnScriptLeft.Name = "btnScriptLeft";
			this.btnScriptLeft.Size = new System.Drawing.Size(88, 23);
			this.btnScriptLeft.TabIndex = 3;
			this.btnScriptLeft.Text = "生成建表脚本";
			// 
			// chkLeftAll
			// 
			this.chkLeftAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkLeftAll.Location = new System.Drawing.Point(16, 336);
			this.chkLeftAll.Name = "chkLeftAll";
			this.chkLeftAll.TabIndex = 2;
			this.chkLeftAll.Text = "全 选";
			this.chkLeftAll.CheckedChanged += new System.EventHandler(this.chkLeftAll_CheckedChanged);
			// 
			// comLeftData
			// 
			this.comLeftData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.comLeftData.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.comLeftData.Location = new System.Drawing.Point(8, 24);
			this.comLeftData.Name = "comLeftData";
			this.comLeftData.Size = new System.Drawing.Size(288, 20);
			this.comLeftData.TabIndex = 0;
			// 
			// listLeftTables
			// 
			this.listLeftTables.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listLeftTables.Location = new System.Drawing.Point(8, 48);
			this.listLeftTables.Name = "listLeftTables";
			this.listLeftTables.Size = new System.Drawing.Size(288, 276);
			this.listLeftTables.TabIndex = 1;
			this.listLeftTables.DoubleClick += new System.EventHandler(this.listLeftTables_SelectedIndexChanged);
			this.listLeftTables.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listLeftTables_SelectedIndexChanged);
			this.listLeftTables.SelectedIndexChanged += new System.EventHandler(this.listLeftTables_SelectedIndexChanged);
			// 
			// gropRight
			// 
			this.gropRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.gropRight.Controls.Add(this.btnScriptRight);
			this.gropRight.Controls.Add(this.chkRightAll);
			this.gropRight.Controls.Add(this.comRightData);
			this.gropRight.Controls.Add(this.listRightTables);
			this.gropRight.Location = new System.Drawing.Point(456, 69);
			this.gropRight.Name = "gropRight";
			this.gropRight.Size = new System.Drawing.Size(304, 368);
			this.gropRight.TabIndex = 1;
			this.gropRight.TabStop = false;
			this.gropRight.Text = "RightDatabase";
			// 
			// btnScriptRight
			// 
			this.btnScriptRight.Enabled = false;
			this.btnScriptRight.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnScriptRight.Location = new System.Drawing.Point(120, 336);
			this.btnScriptRight.Name = "btnScriptRight";
			this.btnScriptRight.Size = new System.Drawing.Size(88, 23);
			this.btnScriptRight.TabIndex = 3;
			this.btnScriptRight.Text = "生成建表脚本";
			// 
			// chkRightAll
			// 
			this.chkRightAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkRightAll.Location = new System.Drawing.Point(16, 336);
			this.chkRightAll.Name = "chkRightAll";
			this.chkRightAll.TabIndex = 2;
			this.chkRightAll.Text = "全 选";
			this.chkRightAll.CheckedChanged += new System.EventHandler(this.chkRightAll_CheckedChanged);
			// 
			// comRightData
			// 
			this.comRightData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.comRightData.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.comRightData.Location = new System.Drawing.Point(8, 24);
			this.comRightData.Name = "comRightData";
			this.comRightData.Size = new System.Drawing.Size(288, 20);
			this.comRightData.TabIndex = 0;
			// 
			// listRightTables
			// 
			this.listRightTables.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listRightTables.Location = new System.Drawing.Point(8, 48);
			this.listRightTables.Name = "listRightTables";
			this.listRightTables.Size = new System.Drawing.Size(288, 276);
			this.listRightTables.TabIndex = 1;
			this.listRightTables.DoubleClick += new System.EventHandler(this.listRightTables_SelectedIndexChanged);
			this.listRightTables.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listRightTables_SelectedIndexChanged);
			this.listRightTables.SelectedIndexChanged += new System.EventHandler(this.listRightTables_SelectedIndexChanged);
			// 
			// btnToRight
			// 
			this.btnToRight.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnToRight.Enabled = false;
			this.btnToRight.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnToRight.Location = new System.Drawing.Point(352, 175);
			this.btnToRight.Name = "btnToRight";
			this.btnToRight.Size = new System.Drawing.Size(75, 48);
			this.btnToRight.TabIndex = 2;
			this.btnToRight.Text = "--->>";
			this.tipMain.SetToolTip(this.btnToRight, "向右转换");
			this.btnToRight.Click += new System.EventHandler(this.btnToRight_Click);
			// 
			// btnToLeft
			// 
			this.btnToLeft.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnToLeft.Enabled = false;
			this.btnToLeft.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnToLeft.Location = new System.Drawing.Point(352, 279);
			this.btnToLeft.Name = "btnToLeft";
			this.btnToLeft.Size = new System.Drawing.Size(75, 48);
			this.btnToLeft.TabIndex = 3;
			this.btnToLeft.Text = "<<---";
			this.tipMain.SetToolTip(this.btnToLeft, "向左转换");
			this.btnToLeft.Click += new System.EventHandler(this.btnToLeft_Click);
			// 
			// chkIsDel
			// 
			this.chkIsDel.Checked = true;
			this.chkIsDel.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIsDel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkIsDel.Location = new System.Drawing.Point(620, 475);
			this.chkIsDel.Name = "chkIsDel";
			this.chkIsDel.Size = new System.Drawing.Size(135, 24);
			this.chkIsDel.TabIndex = 9;
			this.chkIsDel.Text = "导入前删除原表";
			this.tipMain.SetToolTip(this.chkIsDel, "如果目的数据库中存在选择的表，是否在导入前先删除");
			this.chkIsDel.CheckedChanged += new System.EventHandler(this.chkIsDel_CheckedChanged);
			// 
			// txtMaxLine
			// 
			this.txtMaxLine.Location = new System.Drawing.Point(620, 560);
			this.txtMaxLine.Name = "txtMaxLine";
			this.txtMaxLine.Size = new System.Drawing.Size(127, 21);
			this.txtMaxLine.TabIndex = 10;
			this.txtMaxLine.Text = "-1";
			this.tipMain.SetToolTip(this.txtMaxLine, "“-1”表示所有源表数据，“0”表示不导入数据");
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(618, 540);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 17);
			this.label2.TabIndex = 11;
			this.label2.Text = "最大导入数据的行数：";
			this.tipMain.SetToolTip(this.label2, "“-1”表示所有源表数据，“0”表示不导入数据");
			// 
			// chkIsIndex
			// 
			this.chkIsIndex.Checked = true;
			this.chkIsIndex.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIsIndex.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkIsIndex.Location = new System.Drawing.Point(620, 505);
			this.chkIsIndex.Name = "chkIsIndex";
			this.chkIsIndex.Size = new System.Drawing.Size(135, 24);
			this.chkIsIndex.TabIndex = 13;
			this.chkIsIndex.Text = "根据源创建索引";
			this.tipMain.SetToolTip(this.chkIsIndex, "如果目的数据库中存在选择的表，是否在导入前先删除");
			this.chkIsIndex.CheckedChanged += new System.EventHandler(this.chkIsIndex_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(320, 23);
			this.label1.TabIndex = 4;
			this.label1.Text = "请通过修改配置文件的方式修改两个数据库的连接";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnBound
			// 
			this.btnBound.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBound.Location = new System.Drawing.Point(464, 16);
			this.btnBound.Name = "btnBound";
			this.btnBound.Size = new System.Drawing.Size(75, 32);
			this.btnBound.TabIndex = 5;
			this.btnBound.Text = "连接数据库";
			this.btnBound.Click += new System.EventHandler(this.btnBound_Click);
			// 
			// btnWriteConfig
			// 
			this.btnWriteConfig.Enabled = false;
			this.btnWriteConfig.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnWriteConfig.Location = new System.Drawing.Point(680, 16);
			this.btnWriteConfig.Name = "btnWriteConfig";
			this.btnWriteConfig.Size = new System.Drawing.Size(75, 32);
			this.btnWriteConfig.TabIndex = 6;
			this.btnWriteConfig.Text = "初始化配置";
			this.btnWriteConfig.Click += new System.EventHandler(this.btnWriteConfig_Click);
			// 
			// txtLogs
			// 
			this.txtLogs.AcceptsReturn = true;
			this.txtLogs.AcceptsTab = true;
			this.txtLogs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtLogs.Location = new System.Drawing.Point(16, 477);
			this.txtLogs.Multiline = true;
			this.txtLogs.Name = "txtLogs";
			this.txtLogs.ReadOnly = true;
			this.txtLogs.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtLogs.Size = new System.Drawing.Size(587, 119);
			this.txtLogs.TabIndex = 7;
			this.txtLogs.Text = "";
			// 
			// btnStop
			// 
			this.btnStop.Enabled = false;
			this.btnStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStop.Location = new System.Drawing.Point(572, 16);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(75, 32);
			this.btnStop.TabIndex = 8;
			this.btnStop.Text = "中止转换";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// timLog
			// 
			this.timLog.Interval = 500;
			this.timLog.Tick += new System.EventHandler(this.timLog_Tick);
			// 
			// proState
			// 
			this.proState.Location = new System.Drawing.Point(16, 446);
			this.proState.Name = "proState";
			this.proState.Size = new System.Drawing.Size(744, 23);
			this.proState.Step = 1;
			this.proState.TabIndex = 12;
			// 
			// stateMain
			// 
			this.stateMain.Location = new System.Drawing.Point(0, 599);
			this.stateMain.Name = "stateMain";
			this.stateMain.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.statVersion,
																						  this.statState,
																						  this.statNum});
			this.stateMain.ShowPanels = true;
			this.stateMain.Size = new System.Drawing.Size(776, 22);
			this.stateMain.TabIndex = 14;
			// 
			// statVersion
			// 
			this.statVersion.Text = "Version";
			this.statVersion.Width = 300;
			// 
			// statState
			// 
			this.statState.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statState.Text = "State:";
			this.statState.Width = 50;
			// 
			// statNum
			// 
			this.statNum.Text = "0";
			// 
			// FrmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(776, 621);
			this.Controls.Add(this.stateMain);
			this.Controls.Add(this.chkIsIndex);
			this.Controls.Add(this.txtMaxLine);
			this.Controls.Add(this.txtLogs);
			this.Controls.Add(this.chkIsDel);
			this.Controls.Add(this.proState);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnWriteConfig);
			this.Controls.Add(this.btnBound);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnToLeft);
			this.Controls.Add(this.btnToRight);
			this.Controls.Add(this.gropRight);
			this.Controls.Add(this.gropLeft);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FrmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DataExchanger";
			this.Load += new System.EventHandler(this.FrmMain_Load);
			this.gropLeft.ResumeLayout(false);
			this.gropRight.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statVersion)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statState)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statNum)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop on the STA thread that Windows Forms controls require.
			Application.Run(new FrmMain());
		}

		private void FrmMain_Load(object sender, System.EventArgs e)
		{
			statVersion.Text = "DataExchanger V" + Assembly.GetExecutingAssembly().GetName().Version;
		}

		/// <summary>
		/// Both lists and connection strings are cleared first, so a failed query leaves the lists
		/// empty but still shows the connection strings that were just read.
		/// </summary>
		private void DataBind()
		{
			comLeftData.Text = string.Empty;
			comRightData.Text = string.Empty;
			listLeftTables.Items.Clear();
			listRightTables.Items.Clear();

			
			// A failure to create either database is not caught here; it propagates to
			// btnBound_Click, which shows it in its own message box.
			Database leftdb = DatabaseFactory.CreateDatabase("LeftDatabase");
			comLeftData.Text = leftdb.GetConnection().ConnectionString;

			Database rightdb = DatabaseFactory.CreateDatabase("RightDatabase");
			comRightData.Text = rightdb.GetConnection().ConnectionString;

			DataSet leftset ;
			DataSet rightset ;

			string leftSqlText = string.Empty;
			string rightSqlText = string.Empty;

			// Chooses the catalog query by the connection's type name: SQL Server connections use
			// sysobjects with type 'U', and any other provider uses the obj table with OBJECT_TYPE
			// 'TABLE'.
			if( leftdb.GetConnection().GetType().ToString() == "System.Data.SqlClient.SqlConnection")
				leftSqlText = "select [name] from sysobjects where type='U' order by [name]";
			else
				leftSqlText = "select OBJECT_NAME from obj where OBJECT_TYPE = 'TABLE' order by OBJECT_NAME";


			if( rightdb.GetConnection().GetType().ToString() == "System.Data.SqlClient.SqlConnection")
				rightSqlText = "select [name] from sysobjects where type='U' order by [name]";
			else
				rightSqlText = "select OBJECT_NAME from obj where OBJECT_TYPE = 'TABLE' order by OBJECT_NAME";

			// Both queries run before either list is filled, so if one fails, neither list gets
			// any names.
			try
			{
				leftset = leftdb.ExecuteDataSet(CommandType.Text,leftSqlText);
                rightset = rightdb.ExecuteDataSet(CommandType.Text,rightSqlText);
			}
			catch(Exception ex)
			{
				MessageBox.Show("数据库操作失败：" +ex.Message, "连接失败！", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Only the first column is used, which is the table name selected by either query.
			foreach( DataRow row in leftset.Tables[0].Rows )
			{
				listLeftTables.Items.Add(row[0]);
			}

			foreach( DataRow row in rightset.Tables[0].Rows )
			{
				listRightTables.Items.Add(row[0]);
			}
		}

		private void btnBound_Click(object sender, System.EventArgs e)
		{
			try
			{
				DataBind();
				// Clearing both select-all boxes runs their handlers, which uncheck every item in
				// the freshly loaded lists; a box that was already clear runs nothing, so the
				// direction buttons are recomputed here too.
				this.chkLeftAll.Checked = false;
				this.chkRightAll.Checked = false;
				ListChanged();
				// These are enabled even when DataBind returned early after a failed query,
				// because DataBind handles that error itself.
				this.btnScriptLeft.Enabled = true;
				this.btnScriptRight.Enabled = true;
			}
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, "连接异常", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void btnToRight_Click(object sender, System.EventArgs e)
		{
			// When beginData returns false (a bad row count or a No answer), the buttons stay as
			// they were and no thread starts.
			if( ! beginData() )
				return;
			
			btnToLeft.Enabled = false;
			btnToRight.Enabled = false;
			// The copy runs on a background worker thread so the form keeps pumping messages and
			// closing the window ends the program. Both direction buttons are disabled first, so
			// a second copy cannot start on the same Exchange.
			Thread th = new Thread(new ThreadStart(Left2Right));
			th.IsBackground = true;
			th.Start();
		}

		private void btnToLeft_Click(object sender, System.EventArgs e)
		{
			if( ! beginData() )
				return;
			
			btnToRight.Enabled = false;
			btnToLeft.Enabled = false;
			Thread th = new Thread(new ThreadStart(Right2Left));
			th.IsBackground = true;
			th.Start();
		}
		#region 数据交换及各种操作
		/// <summary>
		/// Builds and configures a fresh Exchange from the current options and returns true only
		/// when the copy should start.
		/// </summary>
		private bool beginData( )
		{
			int maxline = 0;

			try
			{
				// Any text int.Parse rejects, such as "10a" or an empty box, stops here. The
				// tooltip gives -1 as all rows and 0 as no data.
				maxline = int.Parse(txtMaxLine.Text);
			}
			catch
			{
				MessageBox.Show("最大行数填写有误，只能填写整型数字！", "确认操作", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}

			if( MessageBox.Show("您即将要导入所选择的表，是否确定这么做？", "确认操作", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				return false;

			// The confirmation comes before this line, so answering No leaves the previous
			// Exchange, and its logs, in place.
			ex = new Exchange();
			ex.ParentForm = this;
			ex.OnStart += new System.EventHandler(this.ex_OnStart);
			ex.OnStop += new System.EventHandler(this.ex_OnStop);
			ex.OnInserted += new ExchangeEventHandler(this.ex_OnInserted);

			ex.MaxLine = maxline;

			// Each array is sized to its own list's checked count, so the side that is not being
			// copied can be empty. For example, with 3 left and 0 right tables checked,
			// RightTables has length 0.
			ex.LeftTables = new string[listLeftTables.CheckedItems.Count];
			ex.RightTables = new string[listRightTables.CheckedItems.Count];
			listLeftTables.CheckedItems.CopyTo(ex.LeftTables, 0);
			listRightTables.CheckedItems.CopyTo(ex.RightTables,0);
			
			ex.IsDeleteOldTable = chkIsDel.Checked;
			ex.IsCreateIndex = chkIsIndex.Checked;
			
			// The timer starts before the thread, so logs appear during the copy; ex_OnStop turns
			// it off again.
			timLog.Enabled = true;
			proState.Value = 0;
			return true;
		}

		/// <summary>
		/// Worker thread entry point. Exchange events raised inside this call reach the handlers
		/// below on this thread.
		/// </summary>
		private void Left2Right()
		{
			ex.LeftToRight();
		}

		private void Right2Left()
		{
			ex.RightToLeft();
		}
		#endregion
		#region 相关事件
		private void btnWriteConfig_Click(object sender, System.EventArgs e)
		{
			if( MessageBox.Show("还原程序配置信息将一定影响导数据的结果，是否确定这么做？", "确认重置配置", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes )
			{
				// Writes a new AppSettings holding exactly one type mapping per direction and one
				// system entry to the "SystemConfiguration" section, in place of what was stored.
				AppSettings appsetting = new AppSettings();
                appsetting.PL2TTypes.Add(new ColumnType("varchar", "varchar2", true));
                appsetting.T2PLTypes.Add(new ColumnType("varchar", "varchar2", true));
                appsetting.SysConfigs.Add(new SysConfig("data", "dada"));
				ConfigurationManager.WriteConfiguration("SystemConfiguration", appsetting);
				MessageBox.Show("配置已重置！");
			}
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			// This only asks the Exchange to stop. The buttons are restored later, when the
			// Exchange raises OnStop.
			if( MessageBox.Show("正在转换，是否现在中止？", "中止转换", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes )
				ex.NowStop();
		}

		#endregion

		#region 事件处理函数
		/// <summary>
		/// The copy raises its events on the worker thread; each handler runs itself again on the
		/// window's thread, since the controls may only be touched there. Once the window is
		/// closed, a copy still running touches nothing of it.
		/// </summary>
		private void ex_OnStart(object sender, System.EventArgs e)
		{
			// Once the window has no handle, such as after closing, the event is ignored rather
			// than marshaled.
			if (!IsHandleCreated) return;
			// Invoke blocks the worker until the handler finishes on the window's thread.
			if (InvokeRequired) { Invoke(new EventHandler(ex_OnStart), sender, e); return; }
			this.btnStop.Enabled = true;
			this.btnBound.Enabled = false;
		}

		private void ex_OnInserted(object sender, ExchangeEventArgs e)
		{
			if (!IsHandleCreated) return;
			if (InvokeRequired) { Invoke(new ExchangeEventHandler(ex_OnInserted), sender, e); return; }
			statNum.Text = e.Num.ToString();
		}

		private void ex_OnStop(object sender, System.EventArgs e)
		{
			if (!IsHandleCreated) return;
			if (InvokeRequired) { Invoke(new EventHandler(ex_OnStop), sender, e); return; }
			// The timer is stopped before the final manual tick, so the last log text and progress
			// values are shown once, after the copy ends.
			timLog.Enabled = false;
			this.btnStop.Enabled = false;
			this.btnBound.Enabled = true;
			// The direction buttons come back only for lists that still have checked items.
			ListChanged();
			this.timLog_Tick(null,e);
            // Because OnStop arrives through Invoke, the worker stays blocked until this message
            // box is closed.
            MessageBox.Show(this, "数据导入完成！", "转换完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Copies Exchange's counters into the progress bar. Maximum is set before Value, because
		/// Value must lie between Minimum and Maximum; with 5 tables and 3 done, the bar reads 3 of
		/// 5.
		/// </summary>
		private void timLog_Tick(object sender, System.EventArgs e)		// 定时刷新日志和进度
		{
			txtLogs.Text = ex.Logs;
			// Selecting all the text and scrolling to the caret moves the view to the newest log
			// line.
			this.txtLogs.SelectAll();
			this.txtLogs.ScrollToCaret();
			txtLogs.Show();
			this.proState.Maximum = ex.NumberForTables;
			this.proState.Value = ex.NumberForNow;
		}

		/// <summary>
		/// SetItemChecked does not raise SelectedIndexChanged, so the button state is refreshed
		/// once, after the loop.
		/// </summary>
		private void chkLeftAll_CheckedChanged(object sender, System.EventArgs e)
		{
			int num = this.listLeftTables.Items.Count;
			
			if( chkLeftAll.Checked)
			{
				for(int i=0; i<num; i++)
				{
					this.listLeftTables.SetItemChecked(i,true);
				} 
			}
			else
			{
				for(int i=0; i<num; i++)
				{
					this.listLeftTables.SetItemChecked(i,false);
				} 
			}
			ListChanged();
		}

		private void chkRightAll_CheckedChanged(object sender, System.EventArgs e)
		{
			int num = this.listRightTables.Items.Count;
			
			if( chkRightAll.Checked)
			{
				for(int i=0; i<num; i++)
				{
					this.listRightTables.SetItemChecked(i,true);
				} 
			}
			else
			{
				for(int i=0; i<num; i++)
				{
					this.listRightTables.SetItemChecked(i,false);
				} 
			}
			ListChanged();
		}

		/// <summary>
		/// Each direction depends only on its source list: btnToRight needs at least one checked
		/// left table, and btnToLeft needs at least one checked right table.
		/// </summary>
		private void ListChanged()
		{
			if( listLeftTables.CheckedItems.Count > 0 )
				btnToRight.Enabled = true;
			else
				btnToRight.Enabled = false;

			if( listRightTables.CheckedItems.Count > 0 )
				btnToLeft.Enabled = true;
			else
				btnToLeft.Enabled = false;
		}

		/// <summary>
		/// Also wired to DoubleClick and KeyUp (the space key checks an item without changing the
		/// selection), so the button state is rechecked after any change to an item's check state.
		/// </summary>
		private void listLeftTables_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListChanged();
		}

		private void listRightTables_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListChanged();
		}
		#endregion

		/// <summary>
		/// Empty handler. beginData reads the check state directly when a copy starts.
		/// </summary>
		private void chkIsIndex_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void chkIsDel_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
