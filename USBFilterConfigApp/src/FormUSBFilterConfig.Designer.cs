namespace USBFilterConfigApp
{
  partial class FormUSBFilterConfig
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.tabControlMain = new System.Windows.Forms.TabControl();
      this.tabPageRules = new System.Windows.Forms.TabPage();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.tabPageLogs = new System.Windows.Forms.TabPage();
      this.dataGridViewLogs = new System.Windows.Forms.DataGridView();
      this.bindingSourceLogs = new System.Windows.Forms.BindingSource(this.components);
      this.ctrlBlackRulesEditor = new USBFilterConfigApp.CtrlRules();
      this.ctrlWhiteRulesEditor = new USBFilterConfigApp.CtrlRules();
      this.clmLine = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.clmTimestamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.clmLogType = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.clmEvent = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.tabControlMain.SuspendLayout();
      this.tabPageRules.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.tabPageLogs.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLogs)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.bindingSourceLogs)).BeginInit();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.ctrlBlackRulesEditor);
      this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.groupBox1.Location = new System.Drawing.Point(0, 0);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(891, 187);
      this.groupBox1.TabIndex = 0;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Black list ";
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.ctrlWhiteRulesEditor);
      this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.groupBox2.Location = new System.Drawing.Point(0, 0);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(891, 183);
      this.groupBox2.TabIndex = 1;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "White list";
      // 
      // tabControlMain
      // 
      this.tabControlMain.Controls.Add(this.tabPageRules);
      this.tabControlMain.Controls.Add(this.tabPageLogs);
      this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControlMain.Location = new System.Drawing.Point(0, 55);
      this.tabControlMain.Name = "tabControlMain";
      this.tabControlMain.SelectedIndex = 0;
      this.tabControlMain.Size = new System.Drawing.Size(905, 406);
      this.tabControlMain.TabIndex = 4;
      // 
      // tabPageRules
      // 
      this.tabPageRules.Controls.Add(this.splitContainer1);
      this.tabPageRules.Location = new System.Drawing.Point(4, 22);
      this.tabPageRules.Name = "tabPageRules";
      this.tabPageRules.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageRules.Size = new System.Drawing.Size(897, 380);
      this.tabPageRules.TabIndex = 0;
      this.tabPageRules.Text = "Rules";
      this.tabPageRules.UseVisualStyleBackColor = true;
      // 
      // splitContainer1
      // 
      this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer1.Location = new System.Drawing.Point(3, 3);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.groupBox2);
      this.splitContainer1.Size = new System.Drawing.Size(891, 374);
      this.splitContainer1.SplitterDistance = 187;
      this.splitContainer1.TabIndex = 4;
      // 
      // tabPageLogs
      // 
      this.tabPageLogs.Controls.Add(this.dataGridViewLogs);
      this.tabPageLogs.Location = new System.Drawing.Point(4, 22);
      this.tabPageLogs.Name = "tabPageLogs";
      this.tabPageLogs.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageLogs.Size = new System.Drawing.Size(897, 380);
      this.tabPageLogs.TabIndex = 2;
      this.tabPageLogs.Text = "Logs";
      this.tabPageLogs.UseVisualStyleBackColor = true;
      // 
      // dataGridViewLogs
      // 
      this.dataGridViewLogs.AllowUserToAddRows = false;
      this.dataGridViewLogs.AllowUserToDeleteRows = false;
      this.dataGridViewLogs.AutoGenerateColumns = false;
      this.dataGridViewLogs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
      this.dataGridViewLogs.BackgroundColor = System.Drawing.SystemColors.Control;
      this.dataGridViewLogs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewLogs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clmLine,
            this.clmTimestamp,
            this.clmLogType,
            this.clmEvent});
      this.dataGridViewLogs.DataSource = this.bindingSourceLogs;
      this.dataGridViewLogs.Dock = System.Windows.Forms.DockStyle.Fill;
      this.dataGridViewLogs.Location = new System.Drawing.Point(3, 3);
      this.dataGridViewLogs.Name = "dataGridViewLogs";
      this.dataGridViewLogs.ReadOnly = true;
      this.dataGridViewLogs.RowHeadersVisible = false;
      this.dataGridViewLogs.Size = new System.Drawing.Size(891, 374);
      this.dataGridViewLogs.TabIndex = 0;
      // 
      // ctrlBlackRulesEditor
      // 
      this.ctrlBlackRulesEditor.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ctrlBlackRulesEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ctrlBlackRulesEditor.Location = new System.Drawing.Point(3, 18);
      this.ctrlBlackRulesEditor.MaxItems = 5;
      this.ctrlBlackRulesEditor.Name = "ctrlBlackRulesEditor";
      this.ctrlBlackRulesEditor.Rules = null;
      this.ctrlBlackRulesEditor.Size = new System.Drawing.Size(885, 166);
      this.ctrlBlackRulesEditor.TabIndex = 0;
      // 
      // ctrlWhiteRulesEditor
      // 
      this.ctrlWhiteRulesEditor.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ctrlWhiteRulesEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ctrlWhiteRulesEditor.Location = new System.Drawing.Point(3, 18);
      this.ctrlWhiteRulesEditor.MaxItems = 10;
      this.ctrlWhiteRulesEditor.Name = "ctrlWhiteRulesEditor";
      this.ctrlWhiteRulesEditor.Rules = null;
      this.ctrlWhiteRulesEditor.Size = new System.Drawing.Size(885, 162);
      this.ctrlWhiteRulesEditor.TabIndex = 0;
      // 
      // clmLine
      // 
      this.clmLine.HeaderText = "Line#";
      this.clmLine.Name = "clmLine";
      this.clmLine.ReadOnly = true;
      this.clmLine.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // clmTimestamp
      // 
      this.clmTimestamp.DataPropertyName = "Timestamp";
      dataGridViewCellStyle1.NullValue = null;
      this.clmTimestamp.DefaultCellStyle = dataGridViewCellStyle1;
      this.clmTimestamp.HeaderText = "Timestamp";
      this.clmTimestamp.Name = "clmTimestamp";
      this.clmTimestamp.ReadOnly = true;
      // 
      // clmLogType
      // 
      this.clmLogType.DataPropertyName = "LogType";
      this.clmLogType.HeaderText = "Log type";
      this.clmLogType.Name = "clmLogType";
      this.clmLogType.ReadOnly = true;
      // 
      // clmEvent
      // 
      this.clmEvent.DataPropertyName = "Event";
      this.clmEvent.HeaderText = "Event";
      this.clmEvent.Name = "clmEvent";
      this.clmEvent.ReadOnly = true;
      // 
      // FormUSBFilterConfig
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ClientSize = new System.Drawing.Size(905, 488);
      this.Controls.Add(this.tabControlMain);
      this.DoubleBuffered = true;
      this.Name = "FormUSBFilterConfig";
      this.ProductTitle = "USB Filter Configurator";
      this.SerialPortItems = new string[0];
      this.Version = "1.03-QA";
      this.Controls.SetChildIndex(this.tabControlMain, 0);
      this.groupBox1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.tabControlMain.ResumeLayout(false);
      this.tabPageRules.ResumeLayout(false);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.tabPageLogs.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLogs)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.bindingSourceLogs)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.GroupBox groupBox1;
    private CtrlRules ctrlBlackRulesEditor;
    private System.Windows.Forms.GroupBox groupBox2;
    private CtrlRules ctrlWhiteRulesEditor;
    private System.Windows.Forms.TabControl tabControlMain;
    private System.Windows.Forms.TabPage tabPageRules;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.TabPage tabPageLogs;
    private System.Windows.Forms.DataGridView dataGridViewLogs;
    private System.Windows.Forms.BindingSource bindingSourceLogs;
    private System.Windows.Forms.DataGridViewTextBoxColumn clmLine;
    private System.Windows.Forms.DataGridViewTextBoxColumn clmTimestamp;
    private System.Windows.Forms.DataGridViewTextBoxColumn clmLogType;
    private System.Windows.Forms.DataGridViewTextBoxColumn clmEvent;
  }
}
