/*
 * A desktop window that loads a fixed-format text recording of activity counts, filters it, lists
 * its days and writes it out as CSV or as an Excel workbook. Loading parses a ten-line header into
 * startTime, epochPeriod, downloadTime and serialNumber. It then splits the body into 8-character
 * integer fields and stamps each with startTime plus its index times the epoch, which gives
 * machineData. Later steps work from machineData: CSV export writes it row by row, processing
 * replaces it with a filtered result, and identifyDayStartEnd and exportExcel group it by calendar
 * date. Loading, exporting and processing each run on their own BackgroundWorker; the start
 * handler disables controls, and the completion handler runs on the UI thread, re-enables them and
 * reports the outcome.
 */
namespace GalraTor
{
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.IO;
  using System.Diagnostics;

  /// <summary>
  /// Fields below the designer controls carry one loaded recording between the handlers. The
  /// processing and Excel steps read the option controls directly when they run, so the values
  /// those controls hold at that moment decide the result.
  /// </summary>
  public class DataAnalysis : System.Windows.Forms.Form
  {
    private System.Windows.Forms.OpenFileDialog openDialog;
    private System.ComponentModel.BackgroundWorker backgroundWorkerFileLoad;
    private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    private System.Windows.Forms.MenuStrip menuStrip;
    private System.Windows.Forms.Panel fileHeaderContainer;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.ProgressBar loadProgressBar;
    private System.Windows.Forms.Label headerInfoBox;
    private System.ComponentModel.BackgroundWorker backgroundWorkerFileExportCSV;
    private System.Windows.Forms.Panel optionsPanel;
    private System.Windows.Forms.GroupBox groupBox1;
    /// <summary>
    /// Minutes of inactivity, stepping by 5 up to 60. clearConsecutiveZero turns this into a number
    /// of epochs, and a value of 0 skips that stage of processing.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numericUpDown1;
    private System.Windows.Forms.Button processButton;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ToolStripMenuItem aboutMenu;
    private System.Windows.Forms.ToolStripMenuItem fileMenu;
    private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.ComponentModel.BackgroundWorker backgroundWorkerDataProcessor;
    private System.Windows.Forms.GroupBox daySelect;
    private System.Windows.Forms.CheckBox dayWed;
    private System.Windows.Forms.CheckBox dayTues;
    private System.Windows.Forms.CheckBox dayMon;
    private System.Windows.Forms.CheckBox dayFri;
    private System.Windows.Forms.CheckBox dayThur;
    private System.Windows.Forms.CheckBox daySat;
    private System.Windows.Forms.CheckBox daySun;
    private System.Windows.Forms.CheckedListBox checkedListBox1;
    private System.Windows.Forms.Button buttonGraph;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label label2;
    /// <summary>
    /// Minimum hours of wear, from 0 to 24, for a day to be pre-ticked in the list and marked valid
    /// in the workbook. Changing it rebuilds the day list.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numericUpDown2;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.Label label3;
    /// <summary>
    /// Upper limit handed to each point's cleanGreaterThan during processing. Its range of 0 to
    /// 5000 fits the short it is cast to.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numericUpDown3;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    /// <summary>
    /// Together with endTimePicker, sets the window handed to clearBetweenTimes. When both pickers
    /// hold the same value, that stage is skipped.
    /// </summary>
    private System.Windows.Forms.DateTimePicker startTimePicker;
    private System.Windows.Forms.DateTimePicker endTimePicker;
    private System.Windows.Forms.Button button3;
    private System.Windows.Forms.GroupBox groupBox5;
    private System.Windows.Forms.Label label6;
    /// <summary>
    /// Highest reading still counted as sedentary in exportExcel. Its value plus one becomes the
    /// minimum of numericUpDown5.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numericUpDown4;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Label label8;
    /// <summary>
    /// Top of the moderate band; readings above it count as vigorous.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numericUpDown6;
    private System.Windows.Forms.Label label7;
    /// <summary>
    /// Top of the light band. Its value plus one becomes the minimum of numericUpDown6, so the
    /// three cut points stay strictly rising.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numericUpDown5;
    private System.Windows.Forms.Label label9;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private string serialNumber = "";
    private string[] headerData = new string[10];

    /// <summary>
    /// Replaced by a new instance whenever the current one is not visible, because a modeless form
    /// that has been closed is disposed and cannot be shown again.
    /// </summary>
    private AboutBox aboutbox = new AboutBox();

    //used for data processing, and generally everywhere:
    private DataPoint[] machineData;
    private DateTime startTime;
    /// <summary>
    /// Only its TimeOfDay is used, as the interval between readings. Its date part is the fixed
    /// date used in the parse.
    /// </summary>
    private DateTime epochPeriod;
    private DateTime downloadTime;
    /// <summary>
    /// Output of the processing worker, which replaces machineData when the run completes.
    /// </summary>
    private DataPoint[] workingData;

    //file IO
    private string saveFileName;
    /// <summary>
    /// Set on the UI thread before the load worker starts, from the open dialog or a dropped file,
    /// and read by the worker.
    /// </summary>
    private string loadFileName;


    public DataAnalysis()
    {
      //
      // Required for Windows Form Designer support.
      //
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        {
          if (components != null)
            {
              components.Dispose();
            }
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataAnalysis));
      this.openDialog = new System.Windows.Forms.OpenFileDialog();
      this.backgroundWorkerFileLoad = new System.ComponentModel.BackgroundWorker();
      this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
      this.menuStrip = new System.Windows.Forms.MenuStrip();
      this.aboutMenu = new System.Windows.Forms.ToolStripMenuItem();
      this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
      this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.fileHeaderContainer = new System.Windows.Forms.Panel();
      this.headerInfoBox = new System.Windows.Forms.Label();
      this.loadProgressBar = new System.Windows.Forms.ProgressBar();
      this.button2 = new System.Windows.Forms.Button();
      this.button1 = new System.Windows.Forms.Button();
      this.backgroundWorkerFileExportCSV = new System.ComponentModel.BackgroundWorker();
      this.optionsPanel = new System.Windows.Forms.Panel();
      this.groupBox5 = new System.Windows.Forms.GroupBox();
      this.label9 = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.numericUpDown6 = new System.Windows.Forms.NumericUpDown();
      this.label7 = new System.Windows.Forms.Label();
      this.numericUpDown5 = new System.Windows.Forms.NumericUpDown();
      this.label6 = new System.Windows.Forms.Label();
      this.numericUpDown4 = new System.Windows.Forms.NumericUpDown();
      this.button3 = new System.Windows.Forms.Button();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.endTimePicker = new System.Windows.Forms.DateTimePicker();
      this.startTimePicker = new System.Windows.Forms.DateTimePicker();
      this.label5 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.label3 = new System.Windows.Forms.Label();
      this.numericUpDown3 = new System.Windows.Forms.NumericUpDown();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.label2 = new System.Windows.Forms.Label();
      this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
      this.buttonGraph = new System.Windows.Forms.Button();
      this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
      this.daySelect = new System.Windows.Forms.GroupBox();
      this.daySun = new System.Windows.Forms.CheckBox();
      this.daySat = new System.Windows.Forms.CheckBox();
      this.dayFri = new System.Windows.Forms.CheckBox();
      this.dayThur = new System.Windows.Forms.CheckBox();
      this.dayWed = new System.Windows.Forms.CheckBox();
      this.dayTues = new System.Windows.Forms.CheckBox();
      this.dayMon = new System.Windows.Forms.CheckBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label1 = new System.Windows.Forms.Label();
      this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
      this.processButton = new System.Windows.Forms.Button();
      this.backgroundWorkerDataProcessor = new System.ComponentModel.BackgroundWorker();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.menuStrip.SuspendLayout();
      this.fileHeaderContainer.SuspendLayout();
      this.optionsPanel.SuspendLayout();
      this.groupBox5.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown6)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown5)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).BeginInit();
      this.groupBox4.SuspendLayout();
      this.groupBox3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).BeginInit();
      this.groupBox2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).BeginInit();
      this.daySelect.SuspendLayout();
      this.groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
      this.SuspendLayout();
      // 
      // openDialog
      // 
      this.openDialog.DefaultExt = "dat";
      this.openDialog.Filter = "DAT files|*.dat|All files|*.*";
      this.openDialog.InitialDirectory = "%APP%";
      this.openDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.openDialog_FileOk);
      // 
      // backgroundWorkerFileLoad
      // 
      this.backgroundWorkerFileLoad.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerFileLoad_DoWork);
      this.backgroundWorkerFileLoad.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerFileLoad_ProgressChanged);
      this.backgroundWorkerFileLoad.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerFileLoad_RunWorkerCompleted);
      // 
      // saveFileDialog1
      // 
      this.saveFileDialog1.DefaultExt = "csv";
      this.saveFileDialog1.Filter = "CSV files|*.csv";
      this.saveFileDialog1.Title = "Save CSV file";
      this.saveFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog1_FileOk);
      // 
      // menuStrip
      // 
      this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutMenu,
            this.fileMenu});
      this.menuStrip.Location = new System.Drawing.Point(0, 0);
      this.menuStrip.Name = "menuStrip";
      this.menuStrip.Size = new System.Drawing.Size(704, 24);
      this.menuStrip.TabIndex = 4;
      this.menuStrip.Text = "menuStrip1";
      // 
      // aboutMenu
      // 
      this.aboutMenu.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.aboutMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.aboutMenu.Name = "aboutMenu";
      this.aboutMenu.Size = new System.Drawing.Size(52, 20);
      this.aboutMenu.Text = "&About";
      this.aboutMenu.Click += new System.EventHandler(this.aboutMenu_Click);
      // 
      // fileMenu
      // 
      this.fileMenu.AutoToolTip = true;
      this.fileMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
      this.fileMenu.Name = "fileMenu";
      this.fileMenu.Size = new System.Drawing.Size(37, 20);
      this.fileMenu.Text = "&File";
      // 
      // loadToolStripMenuItem
      // 
      this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
      this.loadToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
      this.loadToolStripMenuItem.Text = "&Load";
      this.loadToolStripMenuItem.ToolTipText = "Load a DAT file for use in the program";
      this.loadToolStripMenuItem.Click += new System.EventHandler(this.button1_Click);
      // 
      // exportToolStripMenuItem
      // 
      this.exportToolStripMenuItem.Enabled = false;
      this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
      this.exportToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
      this.exportToolStripMenuItem.Text = "&Export";
      this.exportToolStripMenuItem.ToolTipText = "Export the data to a CSV file";
      this.exportToolStripMenuItem.Click += new System.EventHandler(this.button2_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(104, 6);
      // 
      // exitToolStripMenuItem
      // 
      this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
      this.exitToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
      this.exitToolStripMenuItem.Text = "&Exit";
      this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
      // 
      // fileHeaderContainer
      // 
      this.fileHeaderContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
      this.fileHeaderContainer.Controls.Add(this.headerInfoBox);
      this.fileHeaderContainer.Controls.Add(this.loadProgressBar);
      this.fileHeaderContainer.Controls.Add(this.button2);
      this.fileHeaderContainer.Controls.Add(this.button1);
      this.fileHeaderContainer.Location = new System.Drawing.Point(0, 27);
      this.fileHeaderContainer.Name = "fileHeaderContainer";
      this.fileHeaderContainer.Size = new System.Drawing.Size(701, 116);
      this.fileHeaderContainer.TabIndex = 7;
      // 
      // headerInfoBox
      // 
      this.headerInfoBox.AllowDrop = true;
      this.headerInfoBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
      this.headerInfoBox.AutoEllipsis = true;
      this.headerInfoBox.BackColor = System.Drawing.Color.White;
      this.headerInfoBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.headerInfoBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.headerInfoBox.ForeColor = System.Drawing.Color.Black;
      this.headerInfoBox.Location = new System.Drawing.Point(96, 3);
      this.headerInfoBox.Name = "headerInfoBox";
      this.headerInfoBox.Size = new System.Drawing.Size(602, 83);
      this.headerInfoBox.TabIndex = 8;
      this.headerInfoBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.headerInfoBox_DragDrop);
      this.headerInfoBox.DragEnter += new System.Windows.Forms.DragEventHandler(this.headerInfoBox_DragEnter);
      // 
      // loadProgressBar
      // 
      this.loadProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
      this.loadProgressBar.Location = new System.Drawing.Point(3, 90);
      this.loadProgressBar.Name = "loadProgressBar";
      this.loadProgressBar.Size = new System.Drawing.Size(695, 23);
      this.loadProgressBar.TabIndex = 7;
      // 
      // button2
      // 
      this.button2.AccessibleName = "";
      this.button2.Enabled = false;
      this.button2.Location = new System.Drawing.Point(3, 47);
      this.button2.Name = "button2";
      this.button2.Size = new System.Drawing.Size(87, 39);
      this.button2.TabIndex = 5;
      this.button2.Text = "Export as CSV";
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler(this.button2_Click);
      // 
      // button1
      // 
      this.button1.Location = new System.Drawing.Point(3, 3);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(87, 38);
      this.button1.TabIndex = 4;
      this.button1.Text = "Load";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // backgroundWorkerFileExportCSV
      // 
      this.backgroundWorkerFileExportCSV.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerFileExportCSV_DoWork);
      this.backgroundWorkerFileExportCSV.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerFileExportCSV_ProgressChanged);
      this.backgroundWorkerFileExportCSV.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerFileExportCSV_RunWorkerCompleted);
      // 
      // optionsPanel
      // 
      this.optionsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
      this.optionsPanel.Controls.Add(this.groupBox5);
      this.optionsPanel.Controls.Add(this.button3);
      this.optionsPanel.Controls.Add(this.groupBox4);
      this.optionsPanel.Controls.Add(this.groupBox3);
      this.optionsPanel.Controls.Add(this.groupBox2);
      this.optionsPanel.Controls.Add(this.buttonGraph);
      this.optionsPanel.Controls.Add(this.checkedListBox1);
      this.optionsPanel.Controls.Add(this.daySelect);
      this.optionsPanel.Controls.Add(this.groupBox1);
      this.optionsPanel.Controls.Add(this.processButton);
      this.optionsPanel.Enabled = false;
      this.optionsPanel.Location = new System.Drawing.Point(3, 146);
      this.optionsPanel.Name = "optionsPanel";
      this.optionsPanel.Size = new System.Drawing.Size(698, 271);
      this.optionsPanel.TabIndex = 8;
      // 
      // groupBox5
      // 
      this.groupBox5.Controls.Add(this.label9);
      this.groupBox5.Controls.Add(this.label8);
      this.groupBox5.Controls.Add(this.numericUpDown6);
      this.groupBox5.Controls.Add(this.label7);
      this.groupBox5.Controls.Add(this.numericUpDown5);
      this.groupBox5.Controls.Add(this.label6);
      this.groupBox5.Controls.Add(this.numericUpDown4);
      this.groupBox5.Location = new System.Drawing.Point(344, 139);
      this.groupBox5.Name = "groupBox5";
      this.groupBox5.Size = new System.Drawing.Size(199, 126);
      this.groupBox5.TabIndex = 11;
      this.groupBox5.TabStop = false;
      this.groupBox5.Text = "Activity Levels";
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(4, 100);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(107, 13);
      this.label9.TabIndex = 7;
      this.label9.Text = "Vigorous Range > 50";
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(4, 73);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(126, 13);
      this.label8.TabIndex = 5;
      this.label8.Text = "Moderate Range > 25 <=";
      // 
      // numericUpDown6
      // 
      this.numericUpDown6.Location = new System.Drawing.Point(134, 71);
      this.numericUpDown6.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
      this.numericUpDown6.Name = "numericUpDown6";
      this.numericUpDown6.Size = new System.Drawing.Size(54, 20);
      this.numericUpDown6.TabIndex = 4;
      this.toolTip1.SetToolTip(this.numericUpDown6, "LEMONS!!!!! YAY!!!!");
      this.numericUpDown6.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
      this.numericUpDown6.ValueChanged += new System.EventHandler(this.numericUpDown6_ValueChanged);
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(4, 47);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(104, 13);
      this.label7.TabIndex = 3;
      this.label7.Text = "Light Range > 15 <=";
      // 
      // numericUpDown5
      // 
      this.numericUpDown5.Location = new System.Drawing.Point(134, 45);
      this.numericUpDown5.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
      this.numericUpDown5.Name = "numericUpDown5";
      this.numericUpDown5.Size = new System.Drawing.Size(54, 20);
      this.numericUpDown5.TabIndex = 2;
      this.numericUpDown5.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
      this.numericUpDown5.ValueChanged += new System.EventHandler(this.numericUpDown5_ValueChanged);
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(4, 22);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(105, 13);
      this.label6.TabIndex = 1;
      this.label6.Text = "Sedentary Range <=";
      // 
      // numericUpDown4
      // 
      this.numericUpDown4.Location = new System.Drawing.Point(134, 19);
      this.numericUpDown4.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
      this.numericUpDown4.Name = "numericUpDown4";
      this.numericUpDown4.Size = new System.Drawing.Size(54, 20);
      this.numericUpDown4.TabIndex = 0;
      this.numericUpDown4.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
      this.numericUpDown4.ValueChanged += new System.EventHandler(this.numericUpDown4_ValueChanged);
      // 
      // button3
      // 
      this.button3.Location = new System.Drawing.Point(604, 136);
      this.button3.Name = "button3";
      this.button3.Size = new System.Drawing.Size(87, 39);
      this.button3.TabIndex = 10;
      this.button3.Text = "Update Graph";
      this.button3.UseVisualStyleBackColor = true;
      this.button3.Visible = false;
      this.button3.Click += new System.EventHandler(this.button3_Click);
      // 
      // groupBox4
      // 
      this.groupBox4.Controls.Add(this.endTimePicker);
      this.groupBox4.Controls.Add(this.startTimePicker);
      this.groupBox4.Controls.Add(this.label5);
      this.groupBox4.Controls.Add(this.label4);
      this.groupBox4.Location = new System.Drawing.Point(344, 71);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Size = new System.Drawing.Size(285, 62);
      this.groupBox4.TabIndex = 9;
      this.groupBox4.TabStop = false;
      this.groupBox4.Text = "Exclude Data";
      // 
      // endTimePicker
      // 
      this.endTimePicker.CustomFormat = "";
      this.endTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.endTimePicker.Location = new System.Drawing.Point(199, 24);
      this.endTimePicker.Name = "endTimePicker";
      this.endTimePicker.ShowUpDown = true;
      this.endTimePicker.Size = new System.Drawing.Size(74, 20);
      this.endTimePicker.TabIndex = 5;
      // 
      // startTimePicker
      // 
      this.startTimePicker.CustomFormat = "";
      this.startTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.startTimePicker.Location = new System.Drawing.Point(62, 24);
      this.startTimePicker.Name = "startTimePicker";
      this.startTimePicker.ShowUpDown = true;
      this.startTimePicker.Size = new System.Drawing.Size(74, 20);
      this.startTimePicker.TabIndex = 4;
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(142, 27);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(52, 13);
      this.label5.TabIndex = 3;
      this.label5.Text = "End Time";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(4, 27);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(55, 13);
      this.label4.TabIndex = 1;
      this.label4.Text = "Start Time";
      // 
      // groupBox3
      // 
      this.groupBox3.Controls.Add(this.label3);
      this.groupBox3.Controls.Add(this.numericUpDown3);
      this.groupBox3.Location = new System.Drawing.Point(175, 71);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Size = new System.Drawing.Size(163, 62);
      this.groupBox3.TabIndex = 8;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "Maximum Value";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(4, 22);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(81, 26);
      this.label3.TabIndex = 1;
      this.label3.Text = "Maximum Value\r\nAllowed";
      // 
      // numericUpDown3
      // 
      this.numericUpDown3.Location = new System.Drawing.Point(103, 24);
      this.numericUpDown3.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
      this.numericUpDown3.Name = "numericUpDown3";
      this.numericUpDown3.Size = new System.Drawing.Size(54, 20);
      this.numericUpDown3.TabIndex = 0;
      this.numericUpDown3.Value = new decimal(new int[] {
            2000,
            0,
            0,
            0});
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.label2);
      this.groupBox2.Controls.Add(this.numericUpDown2);
      this.groupBox2.Location = new System.Drawing.Point(3, 71);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(163, 62);
      this.groupBox2.TabIndex = 7;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Valid Day";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(4, 22);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(93, 26);
      this.label2.TabIndex = 1;
      this.label2.Text = "Min Hours of Data\r\nfor a Valid Day";
      // 
      // numericUpDown2
      // 
      this.numericUpDown2.Location = new System.Drawing.Point(101, 24);
      this.numericUpDown2.Maximum = new decimal(new int[] {
            24,
            0,
            0,
            0});
      this.numericUpDown2.Name = "numericUpDown2";
      this.numericUpDown2.Size = new System.Drawing.Size(54, 20);
      this.numericUpDown2.TabIndex = 0;
      this.numericUpDown2.ValueChanged += new System.EventHandler(this.numericUpDown2_ValueChanged);
      // 
      // buttonGraph
      // 
      this.buttonGraph.Location = new System.Drawing.Point(604, 181);
      this.buttonGraph.Name = "buttonGraph";
      this.buttonGraph.Size = new System.Drawing.Size(87, 39);
      this.buttonGraph.TabIndex = 6;
      this.buttonGraph.Text = "Output in Excel";
      this.buttonGraph.UseVisualStyleBackColor = true;
      this.buttonGraph.Click += new System.EventHandler(this.buttonGraph_Click);
      // 
      // checkedListBox1
      // 
      this.checkedListBox1.AllowDrop = true;
      this.checkedListBox1.FormattingEnabled = true;
      this.checkedListBox1.Location = new System.Drawing.Point(10, 144);
      this.checkedListBox1.Name = "checkedListBox1";
      this.checkedListBox1.Size = new System.Drawing.Size(328, 124);
      this.checkedListBox1.TabIndex = 5;
      this.toolTip1.SetToolTip(this.checkedListBox1, "Ticked items are valid days");
      this.checkedListBox1.SelectedIndexChanged += new System.EventHandler(this.checkedListBox1_SelectedIndexChanged);
      // 
      // daySelect
      // 
      this.daySelect.Controls.Add(this.daySun);
      this.daySelect.Controls.Add(this.daySat);
      this.daySelect.Controls.Add(this.dayFri);
      this.daySelect.Controls.Add(this.dayThur);
      this.daySelect.Controls.Add(this.dayWed);
      this.daySelect.Controls.Add(this.dayTues);
      this.daySelect.Controls.Add(this.dayMon);
      this.daySelect.Location = new System.Drawing.Point(175, 3);
      this.daySelect.Name = "daySelect";
      this.daySelect.Size = new System.Drawing.Size(517, 62);
      this.daySelect.TabIndex = 3;
      this.daySelect.TabStop = false;
      this.daySelect.Text = "Include Days";
      // 
      // daySun
      // 
      this.daySun.AutoSize = true;
      this.daySun.Checked = true;
      this.daySun.CheckState = System.Windows.Forms.CheckState.Checked;
      this.daySun.Location = new System.Drawing.Point(448, 25);
      this.daySun.Name = "daySun";
      this.daySun.Size = new System.Drawing.Size(62, 17);
      this.daySun.TabIndex = 6;
      this.daySun.Text = "Sunday";
      this.daySun.UseVisualStyleBackColor = true;
      // 
      // daySat
      // 
      this.daySat.AutoSize = true;
      this.daySat.Checked = true;
      this.daySat.CheckState = System.Windows.Forms.CheckState.Checked;
      this.daySat.Location = new System.Drawing.Point(374, 25);
      this.daySat.Name = "daySat";
      this.daySat.Size = new System.Drawing.Size(68, 17);
      this.daySat.TabIndex = 5;
      this.daySat.Text = "Saturday";
      this.daySat.UseVisualStyleBackColor = true;
      // 
      // dayFri
      // 
      this.dayFri.AutoSize = true;
      this.dayFri.Checked = true;
      this.dayFri.CheckState = System.Windows.Forms.CheckState.Checked;
      this.dayFri.Location = new System.Drawing.Point(314, 25);
      this.dayFri.Name = "dayFri";
      this.dayFri.Size = new System.Drawing.Size(54, 17);
      this.dayFri.TabIndex = 4;
      this.dayFri.Text = "Friday";
      this.dayFri.UseVisualStyleBackColor = true;
      // 
      // dayThur
      // 
      this.dayThur.AutoSize = true;
      this.dayThur.Checked = true;
      this.dayThur.CheckState = System.Windows.Forms.CheckState.Checked;
      this.dayThur.Location = new System.Drawing.Point(238, 25);
      this.dayThur.Name = "dayThur";
      this.dayThur.Size = new System.Drawing.Size(70, 17);
      this.dayThur.TabIndex = 3;
      this.dayThur.Text = "Thursday";
      this.dayThur.UseVisualStyleBackColor = true;
      // 
      // dayWed
      // 
      this.dayWed.AutoSize = true;
      this.dayWed.Checked = true;
      this.dayWed.CheckState = System.Windows.Forms.CheckState.Checked;
      this.dayWed.Location = new System.Drawing.Point(149, 25);
      this.dayWed.Name = "dayWed";
      this.dayWed.Size = new System.Drawing.Size(83, 17);
      this.dayWed.TabIndex = 2;
      this.dayWed.Text = "Wednesday";
      this.dayWed.UseVisualStyleBackColor = true;
      // 
      // dayTues
      // 
      this.dayTues.AutoSize = true;
      this.dayTues.Checked = true;
      this.dayTues.CheckState = System.Windows.Forms.CheckState.Checked;
      this.dayTues.Location = new System.Drawing.Point(76, 25);
      this.dayTues.Name = "dayTues";
      this.dayTues.Size = new System.Drawing.Size(67, 17);
      this.dayTues.TabIndex = 1;
      this.dayTues.Text = "Tuesday";
      this.dayTues.UseVisualStyleBackColor = true;
      // 
      // dayMon
      // 
      this.dayMon.AutoSize = true;
      this.dayMon.Checked = true;
      this.dayMon.CheckState = System.Windows.Forms.CheckState.Checked;
      this.dayMon.Location = new System.Drawing.Point(6, 25);
      this.dayMon.Name = "dayMon";
      this.dayMon.Size = new System.Drawing.Size(64, 17);
      this.dayMon.TabIndex = 0;
      this.dayMon.Text = "Monday";
      this.dayMon.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Controls.Add(this.numericUpDown1);
      this.groupBox1.Location = new System.Drawing.Point(3, 3);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(163, 62);
      this.groupBox1.TabIndex = 2;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Zero Values";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(4, 22);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(91, 26);
      this.label1.TabIndex = 1;
      this.label1.Text = "Consecutive Mins\r\nof Inactivity";
      // 
      // numericUpDown1
      // 
      this.numericUpDown1.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
      this.numericUpDown1.Location = new System.Drawing.Point(101, 24);
      this.numericUpDown1.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
      this.numericUpDown1.Name = "numericUpDown1";
      this.numericUpDown1.Size = new System.Drawing.Size(54, 20);
      this.numericUpDown1.TabIndex = 0;
      // 
      // processButton
      // 
      this.processButton.Location = new System.Drawing.Point(604, 226);
      this.processButton.Name = "processButton";
      this.processButton.Size = new System.Drawing.Size(87, 39);
      this.processButton.TabIndex = 1;
      this.processButton.Text = "Process Data";
      this.processButton.UseVisualStyleBackColor = true;
      this.processButton.Click += new System.EventHandler(this.processButton_Click);
      // 
      // backgroundWorkerDataProcessor
      // 
      this.backgroundWorkerDataProcessor.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerDataProcessor_DoWork);
      this.backgroundWorkerDataProcessor.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerDataProcessor_ProgressChanged);
      this.backgroundWorkerDataProcessor.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerDataProcessor_RunWorkerCompleted);
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
      // 
      // DataAnalysis
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(704, 429);
      this.Controls.Add(this.optionsPanel);
      this.Controls.Add(this.fileHeaderContainer);
      this.Controls.Add(this.menuStrip);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MainMenuStrip = this.menuStrip;
      this.Name = "DataAnalysis";
      this.Text = "GalraTor";
      this.Load += new System.EventHandler(this.Form1_Load);
      this.menuStrip.ResumeLayout(false);
      this.menuStrip.PerformLayout();
      this.fileHeaderContainer.ResumeLayout(false);
      this.optionsPanel.ResumeLayout(false);
      this.groupBox5.ResumeLayout(false);
      this.groupBox5.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown6)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown5)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).EndInit();
      this.groupBox4.ResumeLayout(false);
      this.groupBox4.PerformLayout();
      this.groupBox3.ResumeLayout(false);
      this.groupBox3.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).EndInit();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).EndInit();
      this.daySelect.ResumeLayout(false);
      this.daySelect.PerformLayout();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Sets both exclusion pickers to the current hour with minutes and seconds at zero. Because
    /// the two values are equal, processing skips the time window until the user moves one of them.
    /// </summary>
    private void Form1_Load(object sender, System.EventArgs e)
    {
      DateTime nowish = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0);
      startTimePicker.Value = nowish;
      endTimePicker.Value = nowish;
    }

    #region Load DAT file
    /// <summary>
    /// Runs when the user confirms a file. It disables the load, export and option controls so that
    /// no other load or export starts on the shared fields while the load worker runs.
    /// </summary>
    private void openDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
    {
      button1.Enabled = false;
      button2.Enabled = false;
      loadToolStripMenuItem.Enabled = false;
      exportToolStripMenuItem.Enabled = false;
      optionsPanel.Enabled = false;
      // For a missing file, only the load and export controls are re-enabled and no worker is
      // started.
      if (!File.Exists(openDialog.FileName))
        {
          MessageBox.Show("File does not exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          button1.Enabled = true;
          button2.Enabled = true;
          exportToolStripMenuItem.Enabled = true;
          loadToolStripMenuItem.Enabled = true;
        }
      else
        {
          // Stored in a field because the worker reads the name from there rather than from the
          // dialog.
          loadFileName = openDialog.FileName;
          loadProgressBar.Value = 0;
          loadProgressBar.Maximum = 100;
          // This must be set before RunWorkerAsync, because ReportProgress throws
          // InvalidOperationException on a worker that does not report progress.
          backgroundWorkerFileLoad.WorkerReportsProgress = true; 
          backgroundWorkerFileLoad.RunWorkerAsync();
        }

    }

    /// <summary>
    /// Shared by the Load button and the Load menu item. The dialog opens in the process's current
    /// directory, and the work goes on in openDialog_FileOk once a file is confirmed.
    /// </summary>
    private void button1_Click(object sender, System.EventArgs e)
    {

      openDialog.InitialDirectory = Environment.CurrentDirectory;

      openDialog.ShowDialog();
    }

    /// <summary>
    /// Parses the file on the worker thread in three stages: ten header lines at fixed character
    /// offsets, then the body as 8-character numeric fields, then one DataPoint per value. e.Result
    /// is "0" on success and "1" on any failure, and the completion handler checks it.
    /// </summary>
    private void backgroundWorkerFileLoad_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
      FileStream loadStream = null;
      try
        {
          loadStream = new FileStream(loadFileName, FileMode.Open, FileAccess.Read);
          StreamReader sr = new StreamReader(loadStream);
          // Read in the 10 line header
          //1
          string line = sr.ReadLine().Trim();
          bool isActiGraph = line.Contains("ActiGraph");
          if (!isActiGraph)
            {
              MessageBox.Show("The file is not in the correct format", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
              e.Result = "1";
              return;
            }
          //2
          string serialNumberLine = sr.ReadLine().Trim();
          // Header values are cut out by character position, so a line shorter than its offset
          // throws and the catch below reports a format error.
          serialNumber = serialNumberLine.Substring(15);
          //3
          string fileStartTimeLine = sr.ReadLine().Trim();
          // The time of day starts at the twelfth character and must match HH:mm:ss for the exact
          // parse below.
          string fileStartTimeString = fileStartTimeLine.Substring(11);
          //4
          string fileStartDateLine = sr.ReadLine().Trim();
          // The date comes from the last ten characters, read as month, day and year. For example,
          // a line ending in 03/14/2010 gives month 03, day 14 and year 2010, which is rebuilt as
          // 14/03/2010.
          string tempDateFileStart = fileStartDateLine.Substring(fileStartDateLine.Length - 4);
          string tempDateFileStartDay = fileStartDateLine.Substring(fileStartDateLine.Length - 7, 2);
          string tempDateFileStartMonth = fileStartDateLine.Substring(fileStartDateLine.Length - 10, 2);
          // The date is rebuilt as day/month/year from fixed offsets counted back from the end of
          // the line, and read in that order whatever the machine's regional settings.
          string fileStartDateString = tempDateFileStartDay + "/" + tempDateFileStartMonth + "/" + tempDateFileStart;
          // ParseExact with the invariant culture rejects any other shape, and its exception sends
          // the load to the failure result.
          startTime = DateTime.ParseExact(fileStartDateString + " " + fileStartTimeString, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
          //5
          string epochPeriodLine = sr.ReadLine().Trim();
          string epochPeriodString = epochPeriodLine.Substring(24);
          // The epoch text starts at the twenty-fifth character and is parsed as a time on a fixed
          // date, so for example 00:01:00 gives a one-minute TimeOfDay. Unlike the two ParseExact
          // calls, this parse uses the current culture.
          epochPeriod = DateTime.Parse("1/1/1 " + epochPeriodString);
          //6
          string downloadTimeLine = sr.ReadLine().Trim();
          string downloadTimeString = downloadTimeLine.Substring(downloadTimeLine.Length - 8);
          //7
          string downloadDateLine = sr.ReadLine().Trim();
          string tempDateDownload = downloadDateLine.Substring(downloadDateLine.Length - 4);
          string tempDateDownloadDay = downloadDateLine.Substring(downloadDateLine.Length - 7, 2);
          string tempDateDownloadMonth = downloadDateLine.Substring(downloadDateLine.Length - 10, 2);
          string downloadDateString = tempDateDownloadDay + "/" + tempDateDownloadMonth + "/" + tempDateDownload;
          downloadTime = DateTime.ParseExact(downloadDateString + " " + downloadTimeString, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
          //8
          string downloadCurrentMemoryLine = sr.ReadLine().Trim();
          //9
          string downloadCapacityLine = sr.ReadLine().Trim();
          //10
          string downloadSkippedDataLine = sr.ReadLine().Trim();

          headerData[1] = serialNumberLine;
          headerData[2] = fileStartTimeLine;
          headerData[3] = fileStartDateLine;
          headerData[4] = epochPeriodLine;
          headerData[5] = downloadTimeLine;
          headerData[6] = downloadDateLine;
          headerData[7] = downloadCurrentMemoryLine;
          headerData[8] = downloadCapacityLine;
          headerData[9] = downloadSkippedDataLine;

          // Read the rest of the file into an string array line sorted by number.
          string[] tempDataLines = new string[loadStream.Length / 8];
          // The line array above and the value array below are both sized as the file length in
          // bytes divided by 8, the width of one value field.
          int dataLineCount = 0;
          while (!sr.EndOfStream)
            {
              tempDataLines[dataLineCount] = sr.ReadLine();
              dataLineCount++;
            }
          // Create a temporary array of integers to read the values into
          int intArrayCount = 0;
          int[] tempIntArray = new int[loadStream.Length / 8];


          // The loop runs up to dataLineCount inclusive. Slots the read loop did not fill are null
          // and are skipped by the check below.
          for (int i = 0; i <= dataLineCount; i++)
            {
              if (tempDataLines[i] != null)
                {
                  // As each line is 80 characters wide, find the amount of sets of 8 characters
                  int tempLineWith = tempDataLines[i].Length / 8;
                  // Take a substring of the string of 8 charcaters, trip out the whitespace and 
                  // convert the value to an int and store in the int array.
                  for (int j = 0; j < tempLineWith; j++)
                    {
                      // Each 8-character slice is one value. For example, a 20-character line
                      // gives 20 / 8 = 2 values, and its last 4 characters are ignored.
                      string arrayValue = tempDataLines[i].Substring(j * 8, 8);
                      arrayValue = arrayValue.Trim();
                      // A field that is not a whole number makes Convert.ToInt32 throw, and the
                      // catch turns that into the format error.
                      int tempInt = Convert.ToInt32(arrayValue);
                      tempIntArray[intArrayCount] = tempInt;
                      intArrayCount++;
                    }
                }
            }
          // Progress reaches 50 once every value is parsed and 100 once the DataPoints exist; the
          // handler below shows it on the UI thread.
          backgroundWorkerFileLoad.ReportProgress(50);
          // Now generate the datapoints 
          machineData = new DataPoint[intArrayCount];
          for (int i = 0; i < intArrayCount; i++)
            {
              // Each reading's time is startTime plus its index times the epoch. For example, with
              // a start of 10:00:00 and a 60-second epoch, index 3 is stamped 10:03:00.
              DateTime tempDate = new DateTime(startTime.Ticks + (i * epochPeriod.TimeOfDay.Ticks));
              DataPoint tempDataPoint = new DataPoint(tempDate, tempIntArray[i]);
              machineData[i] = tempDataPoint;
            }
          backgroundWorkerFileLoad.ReportProgress(100);
          e.Result = "0";
        }
      catch
        {
          // Every exception, from a short header line to a bad number, ends with the same message
          // and the "1" result.
          MessageBox.Show("The file is not in the correct format", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          e.Result = "1";
        }
      finally
        {
          // The stream is closed on every path, including the early return for a wrong first line.
          if (loadStream != null)
            {
              loadStream.Close();
            }
        }
    }

    /// <summary>
    /// Runs on the UI thread for each ReportProgress call, so the bar can be set directly.
    /// </summary>
    private void backgroundWorkerFileLoad_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
    {
      loadProgressBar.Value = e.ProgressPercentage;
    }

    private void backgroundWorkerFileLoad_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
      // The "1" string is the failure marker set in DoWork. On success machineData is fully built,
      // so its last element, when there is one, gives the end time shown in the header box.
      if (e.Result.ToString() != "1")
        {
          MessageBox.Show("File load completed. \n" + machineData.Length + " datapoints loaded", "Operation Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
          headerInfoBox.Text = "Start Time: " + startTime.DayOfWeek + " " + startTime.ToString() + " \n";
          headerInfoBox.Text = headerInfoBox.Text + "Epoch Period: " + epochPeriod.ToLongTimeString() + " \n";
          if (machineData.Length > 0)
            {
              headerInfoBox.Text = headerInfoBox.Text + "End Time: " + machineData[machineData.Length - 1].getDate().DayOfWeek + " " + machineData[machineData.Length - 1].getDate().ToString() + " \n";
            }
          headerInfoBox.Text = headerInfoBox.Text + "Downloaded: " + downloadTime.ToString() + " \n";
          headerInfoBox.Text = headerInfoBox.Text + "Datapoints: " + machineData.Length + " \n";
          headerInfoBox.Text = headerInfoBox.Text + "Serial Number: " + serialNumber + " \n";
          headerInfoBox.Refresh();
        }

      // Reset all the controls, that were disabled at the start of Load
      button1.Enabled = true;
      button2.Enabled = true;
      exportToolStripMenuItem.Enabled = true;
      loadToolStripMenuItem.Enabled = true;
      // The panel is enabled whenever machineData exists. After a failed load, that can still be
      // the data from an earlier successful load.
      optionsPanel.Enabled = machineData != null;
      loadProgressBar.Value = 0;

      if (machineData != null)
        {
          // Rebuilding the day list from machineData makes its ticks match the current minimum
          // hours.
          identifyDayStartEnd(machineData);
        }
    }
    #endregion

    #region export func
    /// <summary>
    /// Shared by the export button and the export menu item. The default name joins the serial
    /// number with the start year, month and day without zero padding, so a start on 4 March 2010
    /// gives the serial number followed by -201034.csv.
    /// </summary>
    private void button2_Click(object sender, System.EventArgs e)
    {
      string defaultFileName = serialNumber + "-" + startTime.Year + startTime.Month + startTime.Day + ".csv";
      saveFileDialog1.FileName = defaultFileName;
      saveFileDialog1.ShowDialog();
    }

    /// <summary>
    /// Follows the same pattern as starting a load: the same controls are disabled, the chosen name
    /// is copied into saveFileName for the worker, and progress reporting is switched on before
    /// RunWorkerAsync.
    /// </summary>
    private void saveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
    {
      button1.Enabled = false;
      button2.Enabled = false;
      loadToolStripMenuItem.Enabled = false;
      exportToolStripMenuItem.Enabled = false;
      optionsPanel.Enabled = false;

      saveFileName = saveFileDialog1.FileName;
      backgroundWorkerFileExportCSV.WorkerReportsProgress = true;
      backgroundWorkerFileExportCSV.RunWorkerAsync();
    }

    /// <summary>
    /// Writes a fixed header row and then one comma-separated row per point in machineData.
    /// e.Result is the integer 1 on success or the exception's message on failure, and the
    /// completion handler tells them apart by comparing ToString with "1".
    /// </summary>
    private void backgroundWorkerFileExportCSV_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
      try
        {
          // FileMode.Create replaces any existing file with the same name.
          FileStream saveStream = new FileStream(saveFileName, FileMode.Create, FileAccess.Write);
          StreamWriter sw = new StreamWriter(saveStream);

          sw.WriteLine("Day of the week, Year, Month, Day, Hour, Minute, Second, Activity value");

          // progress advances once per percent of the points written, up to 100.
          int progress = 0;
          for (int i = 0; i < machineData.Length; i++)
            {
              String tempString = machineData[i].getDate().DayOfWeek + " , ";
              tempString += machineData[i].getDate().Year + " , ";
              tempString += machineData[i].getDate().Month + " , ";
              tempString += machineData[i].getDate().Day + " , ";
              tempString += machineData[i].getDate().Hour + " , ";
              tempString += machineData[i].getDate().Minute + " , ";
              tempString += machineData[i].getDate().Second + " , ";
              tempString += machineData[i].getValue();
              sw.WriteLine(tempString);
              // The loop raises progress to floor((i + 1) * 100 / Length). For example, with 200
              // points every second point adds 1, and with 50 points each point adds 2. The last
              // point always brings the value to exactly 100.
              while ((i + 1) * 100 >= (progress + 1) * machineData.Length)
                {
                  progress++;
                  backgroundWorkerFileExportCSV.ReportProgress(progress);
                }
            }

          // Closing the writer flushes the buffered rows to the file.
          sw.Close();
          sw.Dispose();
          saveStream.Dispose();
          e.Result = 1;
        }
      catch (Exception ex)
        {
          e.Result = ex.Message;
        }
    }

    private void backgroundWorkerFileExportCSV_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
    {
      loadProgressBar.Value = e.ProgressPercentage;
    }

    private void backgroundWorkerFileExportCSV_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {

      // Ignore is neither Yes nor No, so the file is opened only after a Yes on the success
      // prompt.
      DialogResult result = DialogResult.Ignore;
      if (e.Result.ToString() == "1")
        {
          result = MessageBox.Show("File save completed. \n Would you like to open that file now?", "Operation Complete", MessageBoxButtons.YesNo, MessageBoxIcon.Information);

        }
      else
        {
          MessageBox.Show("File save failed \n" + e.Result, "Operation Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

      loadProgressBar.Value = 0;
      optionsPanel.Enabled = true;
      button1.Enabled = true;
      button2.Enabled = true;
      loadToolStripMenuItem.Enabled = true;
      exportToolStripMenuItem.Enabled = true;

      if (result == DialogResult.Yes)
        {
          // Process.Start with a file path opens the file in the program associated with its
          // extension.
          Process.Start(saveFileDialog1.FileName);
        }
    }
    #endregion

    #region Menu func
    private void aboutMenu_Click(object sender, System.EventArgs e)
    {
      // While the current box is showing nothing happens, so at most one box is open at a time.
      if (!aboutbox.Visible)
        {
          aboutbox = new AboutBox();
          aboutbox.Show();
        }
    }
    #endregion

    #region Processing step
    private void processButton_Click(object sender, System.EventArgs e)
    {
      // There is a problem with clearing between times where the date has changed in the zero'th value.
      //        For now we'll strip out the 0th value if it is at the start date.
      if (machineData.Length > 0 && machineData[0].getDate() == startTime)
        {
          // The first point keeps its timestamp but its value becomes 0, and the array length does
          // not change.
          machineData[0] = new DataPoint(startTime, 0);
        }

      // Only the process button is disabled here; the processing worker's completion handler
      // re-enables it.
      processButton.Enabled = false;
      backgroundWorkerDataProcessor.WorkerReportsProgress = true;
      backgroundWorkerDataProcessor.RunWorkerAsync();
    }

    private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Removes every run of zero readings that is longer than the inactivity limit, keeps shorter
    /// runs, and returns a new array trimmed to the kept points. Zeros are copied as they arrive.
    /// Once a run passes the limit, the next reading rewinds the whole run out of dataout, and the
    /// rest of that run is skipped. Zeros before the first non-zero reading are never copied.
    /// </summary>
    private DataPoint[] clearConsecutiveZero(int mins, DataPoint[] startData)
    {
      DataPoint[] dataout = new DataPoint[startData.Length];
      // The inactivity limit is converted from minutes to epochs. For example, 10 minutes with a
      // 15-second epoch gives 10 * 60 / 15 = 40 epochs, and with a 120-second epoch 5.
      int maxZero = (int)(numericUpDown1.Value * 60 / (decimal)epochPeriod.TimeOfDay.TotalSeconds);
      Int64 zeroCount = 0;
      // When passdata is true, zeros are being dropped. It starts true, and only a non-zero
      // reading sets it false so that readings are copied again.
      bool passdata = true;
      int newDataPoints = 0;
      for (int i = 0; i < startData.Length; i++)
        {

          // With a limit of 40 epochs, 41 zeros in a row leave zeroCount at 41, so at the next
          // reading all 41 copied zeros are taken back out. A run of exactly 40 is kept.
          if (zeroCount > maxZero && !passdata)
            {
              newDataPoints -= (int)zeroCount;
              passdata = true;
            }
          if (startData[i].getValue() == 0)
            {
              zeroCount++;
            }
          else
            {
              passdata = false;
              zeroCount = 0;
            }

          if (!passdata)
            {
              dataout[newDataPoints] = startData[i];
              newDataPoints++;
              passdata = false;
            }

        }// end of for loop
      // A run over the limit at the end of the data has no later reading to rewind it, so it is
      // rewound here.
      if (zeroCount > maxZero && !passdata)
        {
          newDataPoints -= (int)zeroCount;
        }

      // dataout was sized to keep every point; this copies out only the kept ones.
      DataPoint[] dataout2 = new DataPoint[newDataPoints];
      for (int i = 0; i < newDataPoints; i++)
        {
          dataout2[i] = dataout[i];
        }

      return dataout2;
    }

    /// <summary>
    /// Runs the four filters in a fixed order, each taking the array from the stage before. The
    /// value cap and the time window work on the array they are given and return it, while the
    /// zero-run and day filters return new, shorter arrays.
    /// </summary>
    private void backgroundWorkerDataProcessor_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
      // ensure that we work from a copy of the original data, so if we really mess something up, 
      // we still have a viable data set to return to.

      workingData = new DataPoint[machineData.Length];
      machineData.CopyTo(workingData, 0);
      // the first stage is to clear max values
      workingData = clearGreaterThan(workingData, (short)numericUpDown3.Value);
      //then clear times if the times are not the same
      if (startTimePicker.Value != endTimePicker.Value)
        {
          // When the picker values are equal, as they are after the form loads, this stage is
          // turned off.
          workingData = clearBetweenTimes(workingData, startTimePicker.Value, endTimePicker.Value);
        }
      // If there is a value set for consecutive zero values, then apply it.
      if (numericUpDown1.Value != 0)
        {
          workingData = clearConsecutiveZero((int)numericUpDown1.Value, workingData);
        }
      // now clear out any days which aren't required
      workingData = clearSelectedDays(workingData);
    }

    /// <summary>
    /// The removed count is taken before machineData is replaced by the filtered result. A second
    /// run therefore filters data that is already filtered, and only loading the file again brings
    /// back the full set.
    /// </summary>
    private void backgroundWorkerDataProcessor_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
      int removed = machineData.Length - workingData.Length;
      MessageBox.Show("Processing complete. \n" + removed + " data points have been removed", "Processing Complete", MessageBoxButtons.OK);
      machineData = workingData;
      loadProgressBar.Value = 0;
      // Rebuilds the day list from the filtered data.
      identifyDayStartEnd(machineData);
      processButton.Enabled = true;
    }

    private void backgroundWorkerDataProcessor_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
    {
      loadProgressBar.Value = e.ProgressPercentage;
    }
    #endregion

    #region Misc func
    // returns the total number of day in this dataset
    private int getNumberOfDays(DataPoint[] inputData)
    {
      // Returns the span from first to last reading in whole days, plus one; the input must hold
      // at least one point. For example, Monday 10:00 to Wednesday 09:00 is 1 day 23 hours and
      // gives 2 although three dates are touched. Callers add one more when sizing per-day arrays,
      // which covers the most dates such a span can touch.
      TimeSpan fullperiod = new TimeSpan(inputData[inputData.Length - 1].getDate().Ticks - inputData[0].getDate().Ticks);
      int days = fullperiod.Days + 1;
      return days;
    }

    // Keeps only the datapoints whose day of the week is checked
    private DataPoint[] clearSelectedDays(DataPoint[] startData)
    {
      // newData is sized to keep every point and is trimmed afterwards.
      DataPoint[] newData = new DataPoint[startData.Length];
      bool[] keepDays = new bool[7];
      // keepDays is indexed by the DayOfWeek value, where Sunday is 0 and Saturday is 6.
      keepDays[(int)DayOfWeek.Sunday] = daySun.Checked;
      keepDays[(int)DayOfWeek.Monday] = dayMon.Checked;
      keepDays[(int)DayOfWeek.Tuesday] = dayTues.Checked;
      keepDays[(int)DayOfWeek.Wednesday] = dayWed.Checked;
      keepDays[(int)DayOfWeek.Thursday] = dayThur.Checked;
      keepDays[(int)DayOfWeek.Friday] = dayFri.Checked;
      keepDays[(int)DayOfWeek.Saturday] = daySat.Checked;

      int count = 0;
      for (int i = 0; i < startData.Length; i++)
        {
          if (keepDays[(int)startData[i].getDate().DayOfWeek])
            {
              newData[count] = startData[i];
              count++;
            }
        }
      DataPoint[] trimData = new DataPoint[count];
      for (int i = 0; i < count; i++)
        {
          trimData[i] = newData[i];
        }
      return trimData;
    }

    // Removes all values greater than the provided value
    private DataPoint[] clearGreaterThan(DataPoint[] startData, Int16 maxValue)
    {
      // Works in place through each point's cleanGreaterThan and returns the same array, so the
      // number of points does not change here.
      for (int i = 0; i < startData.Length; i++)
        {
          startData[i].cleanGreaterThan(maxValue);
        }
      return startData;
    }

    /// <summary>
    /// Like clearGreaterThan, this leaves the array length unchanged. Inside this method the
    /// startTime parameter hides the startTime field.
    /// </summary>
    private DataPoint[] clearBetweenTimes(DataPoint[] startData, DateTime startTime, DateTime endTime)
    {
      for (int i = 0; i < startData.Length; i++)
        {
          startData[i].cleanBetweenTimes(startTime, endTime);
        }
      return startData;
    }
    #endregion

    #region Misc day operations
    /// <summary>
    /// Groups the points into runs with the same calendar date, in order, and rebuilds
    /// checkedListBox1 with one line per run. Each line gives the weekday, the date, and the first
    /// and last reading times, and it is ticked when the run's reading count times the epoch
    /// reaches the minimum hours. Empty data only clears the list.
    /// </summary>
    private void identifyDayStartEnd(DataPoint[] data)
    {
      // Finds the start and end of each day in a dataset that could cross midnights, and lists the days
      if (data.Length < 1)
        {
          checkedListBox1.Items.Clear();
          return;
        }

      // the arrays are sized by the total number of days
      TimeSpan[] dayPeriods = new TimeSpan[getNumberOfDays(data) + 1];
      DateTime[] dayStarts = new DateTime[getNumberOfDays(data) + 1];
      int[] dayAmounts = new int[getNumberOfDays(data) + 1];

      // Set the working day to be the first day, and store the start of the day
      DateTime currentDay = data[0].getDate().Date;
      // Day 0 starts at the first reading. From index 1 on, the loop opens a new day whenever a
      // reading's date differs from the current day.
      dayStarts[0] = data[0].getDate();
      int dayCount = 1;
      int lastPoint = 0;

      // Cycle through every datapoint in the system:
      for (int i = 1; i < data.Length; i++)
        {
          // check if the data is at a new day
          if (data[i].getDate().Date != currentDay)
            {

              // if so, this is a new day, hence we can store the time of the day as being the length of time multiplied by most recent data point, this gives the day times for all days up to the second last day.
              dayStarts[dayCount] = data[i].getDate();
              // A day's length runs from its first to its last reading, so a day with a single
              // reading has length zero.
              dayPeriods[dayCount - 1] = data[i - 1].getDate() - dayStarts[dayCount - 1];
              // This count includes every point of the day; validity is the count times the epoch.
              dayAmounts[dayCount - 1] = i - lastPoint;
              lastPoint = i;
              currentDay = data[i].getDate().Date;
              // increment the day counter.
              dayCount++;
            }

        }
      // deal with the last day
      dayPeriods[dayCount - 1] = data[data.Length - 1].getDate() - dayStarts[dayCount - 1];
      // The last day is closed after the loop because no later change of date closes it.
      dayAmounts[dayCount - 1] = data.Length - lastPoint;

      // Output the table
      // Calculate the times for the days
      checkedListBox1.Items.Clear();
      // Minimum hours from numericUpDown2. A day is pre-ticked when its readings times the epoch
      // reach it, so with 0 every day is ticked.
      TimeSpan validPeriod = new TimeSpan((int)numericUpDown2.Value, 0, 0);
      for (int i = 0; i < dayCount; i++)
        {
          // The weekday name and short date follow the current culture.
          string tempString = dayStarts[i].Date.ToString("dddd") + " " + dayStarts[i].ToShortDateString();
          tempString += " Starts - ";
          tempString += dayStarts[i].TimeOfDay.ToString();
          tempString += " Ends - ";
          DateTime tempD = dayStarts[i] + dayPeriods[i];
          tempString += tempD.TimeOfDay.ToString();

          // For example, 480 readings with a 60-second epoch make 8 hours, which is not ticked
          // when the minimum is 10 hours.
          TimeSpan activePeriod = new TimeSpan(epochPeriod.TimeOfDay.Ticks * dayAmounts[i]);

          bool tick = false;
          if (activePeriod >= validPeriod)
            {
              tick = true;
            }

          // Items.Add with a bool sets the initial check state, so any ticks set by hand are
          // replaced each time the list is rebuilt.
          checkedListBox1.Items.Add(tempString, tick);
        }
    }

    /// <summary>
    /// Builds per-day figures the same way as identifyDayStartEnd, adding a sum and counts in four
    /// activity bands, and rebuilds the day list. It then writes a new Excel workbook with an All
    /// Data sheet, one sheet per day and a Data Analysis summary. Empty data returns before Excel
    /// starts. A day's validity comes from the minimum hours, not from the ticks in the list.
    /// </summary>
    private void exportExcel(DataPoint[] startData)
    {
      if (startData.Length < 1)
        {
          return;
        }
      // 
      // Scan the data for the start of each day (the date changes at midnight),
      // track the length of each day and the number of values in it,
      // and count the values in each activity range per day.
      //        
      TimeSpan[] dayPeriods = new TimeSpan[getNumberOfDays(startData) + 1];
      DateTime[] dayStarts = new DateTime[getNumberOfDays(startData) + 1];
      int[] dayAmounts = new int[getNumberOfDays(startData) + 1];

      DateTime currentDay = startData[0].getDate().Date;
      dayStarts[0] = startData[0].getDate();
      bool[] isValidDay = new bool[getNumberOfDays(startData) + 1];
      int[] countBelow = new int[getNumberOfDays(startData) + 1];
      int[] countInbetw = new int[getNumberOfDays(startData) + 1];
      int[] countModerate = new int[getNumberOfDays(startData) + 1];
      int[] countAbove = new int[getNumberOfDays(startData) + 1];
      int[] sumDay = new int[getNumberOfDays(startData) + 1];
      // The bands run up to cutBelow for sedentary, above that up to cutInbetw for light, above
      // that up to cutAbove for moderate, and higher for vigorous. With the defaults 15, 25 and
      // 50, a reading of 15 is sedentary, 20 is light, 30 is moderate and 51 is vigorous.
      int cutBelow = (int)numericUpDown4.Value;
      int cutInbetw = (int)numericUpDown5.Value;
      int cutAbove = (int)numericUpDown6.Value;

      // Unlike identifyDayStartEnd, the loop starts at index 0 so the first reading is counted in
      // the bands too. That reading cannot open a new day, because currentDay is its own date.
      int dayCount = 1;
      int lastPoint = 0;

      // Cycle through every datapoint:
      for (int i = 0; i < startData.Length; i++)
        {
          // check if the data is at a new day
          if (startData[i].getDate().Date != currentDay)
            {

              // if so, this is a new day, hence we can store the time of the day as being the length of time multiplied by most recent data point, this gives the day times for all days up to the second last day.
              dayStarts[dayCount] = startData[i].getDate();
              dayPeriods[dayCount - 1] = startData[i - 1].getDate() - dayStarts[dayCount - 1];
              // As in identifyDayStartEnd, these counts include every point of the day. Validity
              // here is the count times the epoch. For example, 600 points of 60 s equals 10
              // hours.
              dayAmounts[dayCount - 1] = i - lastPoint;
              lastPoint = i;
              currentDay = startData[i].getDate().Date;
              // increment the day counter.
              dayCount++;
            }

          int tempint = startData[i].getValue();
          if (tempint <= cutBelow)
            {
              countBelow[dayCount - 1]++;
            }
          else if (tempint > cutBelow && tempint <= cutInbetw)
            {
              countInbetw[dayCount - 1]++;
            }
          else if (tempint > cutInbetw && tempint <= cutAbove)
            {
              countModerate[dayCount - 1]++;
            }
          else
            {
              countAbove[dayCount - 1]++;
            }
          // sumDay holds the day's total of readings, which is later divided by the day's count to
          // give the average.
          sumDay[dayCount - 1] = sumDay[dayCount - 1] + tempint;
        }

      // deal with the last day
      dayPeriods[dayCount - 1] = startData[startData.Length - 1].getDate() - dayStarts[dayCount - 1];
      dayAmounts[dayCount - 1] = startData.Length - lastPoint;

      // Output the table
      // Calculate the times for the days
      checkedListBox1.Items.Clear();
      TimeSpan validPeriod = new TimeSpan((int)numericUpDown2.Value, 0, 0);
      for (int i = 0; i < dayCount; i++)
        {
          string tempString = dayStarts[i].Date.ToString("dddd") + " " + dayStarts[i].ToShortDateString();
          tempString += " Starts - ";
          tempString += dayStarts[i].TimeOfDay.ToString();
          tempString += " Ends - ";
          DateTime tempD = dayStarts[i] + dayPeriods[i];
          tempString += tempD.TimeOfDay.ToString();

          TimeSpan activePeriod = new TimeSpan(epochPeriod.TimeOfDay.Ticks * dayAmounts[i]);

          bool tick = false;
          isValidDay[i] = false;
          if (activePeriod >= validPeriod)
            {
              tick = true;
              isValidDay[i] = true;
            }

          checkedListBox1.Items.Add(tempString, tick);
        }


      // Output the data to an excel file
      Microsoft.Office.Interop.Excel.Application objApp;
      // Room for twice the per-day array length. That length is at least 2 and at least dayCount,
      // so it covers the All Data sheet, every day sheet and the summary sheet, dayCount + 2 in
      // all.
      Microsoft.Office.Interop.Excel._Worksheet[] objSheet = new Microsoft.Office.Interop.Excel._Worksheet[dayPeriods.Length * 2];
      try
        {
          // Get an instance of Excel.
          objApp = new Microsoft.Office.Interop.Excel.Application();
          // Make the Excel application visible to the user.
          objApp.Visible = true;
          objApp.UserControl = false;
          // currentSheetCount counts the sheets added so far and is used below to place and index
          // the summary sheet.
          int currentSheetCount = 0;
          // Add a new workbook.
          Microsoft.Office.Interop.Excel._Workbook objBook = objApp.Workbooks.Add(1);
          currentSheetCount++;
          // Add a new worksheet to the new workbook.
          objSheet[0] = (Microsoft.Office.Interop.Excel._Worksheet)objBook.ActiveSheet;
          objSheet[0].Name = "All Data";
          objSheet[0].Cells[1, 1] = "D.O.W";
          objSheet[0].Cells[1, 2] = "Day";
          objSheet[0].Cells[1, 3] = "Month";
          objSheet[0].Cells[1, 4] = "Year";
          objSheet[0].Cells[1, 5] = "Hour";
          objSheet[0].Cells[1, 6] = "Minute";
          objSheet[0].Cells[1, 7] = "Second";
          objSheet[0].Cells[1, 8] = "Value";
          objSheet[0].get_Range("A1", "H1").Font.Bold = true;
          objSheet[0].get_Range("A1", "H1").VerticalAlignment =
              Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;

          // Older Excel versions cannot hold more than 65,536 rows in a worksheet,
          // so larger datasets are cut down to 65,534 values.

          string[,] strArray = new string[startData.Length, 1];
          // Values go into 2-D arrays so that each range is filled by one Value2 assignment
          // instead of one call per cell. strArray holds the weekday, and the seven int columns
          // hold day, month, year, hour, minute, second and value.
          int[,] intArray = new int[startData.Length, 7];
          int intVersion = 0;
          int.TryParse(objApp.Version.Split('.')[0], out intVersion);
          int displayLength = 0;
          // Excel version 11 and below caps a sheet at 65,536 rows. Row 1 is the header, so the
          // data is trimmed to fit. The major version is read from a string such as "16.0"; one
          // that fails to parse leaves 0, which also counts as old.
          if (intVersion <= 11 && startData.Length > 65536)
            {
              displayLength = 65534;
            }
          else
            {
              displayLength = startData.Length;
            }
          for (int j = 0; j < displayLength; j++)
            {
              strArray[j, 0] = ("" + startData[j].getDate().DayOfWeek);
              intArray[j, 0] = (startData[j].getDate().Day);
              intArray[j, 1] = startData[j].getDate().Month;
              intArray[j, 2] = startData[j].getDate().Year;
              intArray[j, 3] = startData[j].getDate().Hour;
              intArray[j, 4] = startData[j].getDate().Minute;
              intArray[j, 5] = startData[j].getDate().Second;
              intArray[j, 6] = startData[j].getValue();
            }

          // Data rows start at 2, under the header, so 100 readings fill A2:A101 and B2:H101. The
          // size of the range sets how many rows are written.
          objSheet[0].get_Range("A2", "A" + (displayLength + 1)).Value2 = strArray;
          objSheet[0].get_Range("B2", "H" + (displayLength + 1)).Value2 = intArray;

          // counterStart walks startData across all the day sheets, moving on by each day's
          // dayAmounts, also when an old-version day is trimmed.
          int counterStart = 0;
          // Sheet i holds day i - 1 and is added after sheet i - 1, so the day sheets follow All
          // Data in date order.
          for (int i = 1; i <= dayCount; i++)
            {
              // Create the new worksheet:
              objSheet[i] = (Microsoft.Office.Interop.Excel._Worksheet)
                            objBook.Worksheets.Add(System.Reflection.Missing.Value, objSheet[i - 1],
                                          System.Reflection.Missing.Value, System.Reflection.Missing.Value);
              currentSheetCount++;
              // Excel limits a sheet name to 31 characters without : \ / ? * [ ], so the date is
              // written the same way on every culture.
              objSheet[i].Name = "" + dayStarts[i - 1].DayOfWeek + " " + dayStarts[i - 1].ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + " DATA";
              // put in the header
              objSheet[i].Cells[1, 1] = "Time";
              objSheet[i].Cells[1, 2] = "Value";
              objSheet[i].get_Range("A1", "B1").Font.Bold = true;
              objSheet[i].get_Range("A1", "B1").VerticalAlignment =
                  Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
              // Get all the data for this particular day:
              // Make an array the size of the data
              // Loop through the data and fill the strArray with appropriately offset data
              string[,] infoArray = new string[startData.Length, 1];
              int[,] dataArray = new int[startData.Length, 1];


              // Limit the rows for older Excel versions
              intVersion = 0;
              int.TryParse(objApp.Version.Split('.')[0], out intVersion);
              // The version is read again for each day with the same result. On an old version, a
              // day with more than 65,536 readings is cut to 65,534 rows.
              if (intVersion <= 11 && dayAmounts[i - 1] > 65536)
                {
                  displayLength = 65534;
                }
              else
                {
                  displayLength = dayAmounts[i - 1];
                }
              objSheet[i].get_Range("A2", "A" + (displayLength + 1)).NumberFormat = "hh:mm:ss";
              for (int j = 0; j < displayLength; j++)
                {
                  infoArray[j, 0] = startData[counterStart].getDate().TimeOfDay.ToString();
                  dataArray[j, 0] = startData[counterStart].getValue();
                  counterStart++;
                }
              // Skips the unwritten readings of a trimmed day so that the next sheet starts at its
              // own first reading. For example, a day of 70,000 readings written as 65,534 rows
              // moves counterStart on by a further 4,466.
              counterStart += dayAmounts[i - 1] - displayLength;
              objSheet[i].get_Range("A2", "A" + (displayLength + 1)).Value2 = infoArray;
              objSheet[i].get_Range("B2", "B" + (displayLength + 1)).Value2 = dataArray;
            }

          // Summary, first process the data by d.o.w

          objSheet[currentSheetCount] = (Microsoft.Office.Interop.Excel._Worksheet)
                        objBook.Worksheets.Add(System.Reflection.Missing.Value, objSheet[currentSheetCount - 1],
                                               System.Reflection.Missing.Value, System.Reflection.Missing.Value);
          // The summary sheet goes after the last day sheet, at index dayCount + 1. The increment
          // below leaves currentSheetCount - 1 pointing at it.
          objSheet[currentSheetCount].Name = "Data Analysis";

          // put in the header, it's 6 wide, so first make the array 6 across and then output.
          string[,] headerArray = new string[2, 6];
          headerArray[0, 0] = "Instrument Serial Number";
          headerArray[0, 1] = "Start Time";
          headerArray[0, 2] = "Start Date";
          headerArray[0, 3] = "Epoch Period";
          headerArray[0, 4] = "Download Time";
          headerArray[0, 5] = "Download Date";
          headerArray[1, 0] = serialNumber;
          // Start time and date come from the first remaining reading, which after processing may
          // differ from the header's startTime.
          headerArray[1, 1] = startData[0].getDate().ToLongTimeString();
          headerArray[1, 2] = startData[0].getDate().ToLongDateString();
          headerArray[1, 3] = epochPeriod.ToLongTimeString();
          headerArray[1, 4] = downloadTime.ToLongTimeString();
          headerArray[1, 5] = downloadTime.ToLongDateString();
          objSheet[currentSheetCount].get_Range("A1", "F2").Value2 = headerArray;
          objSheet[currentSheetCount].get_Range("A1", "F1").Font.Bold = true;
          objSheet[currentSheetCount].get_Range("A1", "F1").VerticalAlignment =
              Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
          objSheet[currentSheetCount].get_Range("A1", "F2").EntireColumn.AutoFit();
          currentSheetCount++;

          int tableRow = 0;
          // Four rows per day, so three days fill the 12 rows from A3 to L14 under the two header
          // rows.
          string[,] classificationInfo = new string[dayCount * 4, 12];
          for (int i = 0; i < dayCount; i++)
            {
              // Each day takes up four rows: a blank line, the day, the headers
              // (valid/invalid, start, end, counts, totals, minutes worn, average, activity ranges),
              // then the values.
              for (int j = 0; j < 12; j++)
                {
                  classificationInfo[tableRow, j] = "";
                }
              tableRow++;

              classificationInfo[tableRow, 0] = "" + dayStarts[i].DayOfWeek;
              // Space
              for (int j = 1; j < 12; j++)
                {
                  classificationInfo[tableRow, j] = "";
                }

              tableRow++;
              //headers
              classificationInfo[tableRow, 0] = "Valid (Minimum Wear Time)";
              classificationInfo[tableRow, 1] = "Start Time";
              classificationInfo[tableRow, 2] = "Finish Time";
              classificationInfo[tableRow, 3] = "Number of Valid Counts";
              classificationInfo[tableRow, 4] = "Valid Total Counts";
              classificationInfo[tableRow, 5] = "Valid Minutes Worn";
              classificationInfo[tableRow, 6] = "Valid Average Counts";
              classificationInfo[tableRow, 7] = "n Sedentary Counts";
              classificationInfo[tableRow, 8] = "n Light Counts";
              classificationInfo[tableRow, 9] = "n Moderate Counts";
              classificationInfo[tableRow, 10] = "n Vigorous Counts";
              classificationInfo[tableRow, 11] = "n Moderate/Vigorous Counts";
              //data0

              tableRow++;
              if (isValidDay[i])
                {
                  classificationInfo[tableRow, 0] = "YES";
                }
              else
                {
                  classificationInfo[tableRow, 0] = "NO";
                }
              classificationInfo[tableRow, 1] = dayStarts[i].TimeOfDay.ToString();
              DateTime tempD2 = dayStarts[i] + dayPeriods[i];
              classificationInfo[tableRow, 2] = tempD2.TimeOfDay.ToString();
              classificationInfo[tableRow, 3] = dayAmounts[i].ToString();
              classificationInfo[tableRow, 4] = sumDay[i].ToString();
              // Minutes worn is the reading count times the epoch. For example, 450 readings of 60
              // seconds give 27,000 seconds, shown as 07:30:00.
              TimeSpan tempSpan = new TimeSpan(0, 0, (int)(dayAmounts[i] * epochPeriod.TimeOfDay.TotalSeconds));
              classificationInfo[tableRow, 5] = tempSpan.ToString();
              // Integer division truncates, so a total of 1,000 over 3 readings shows 333. Every
              // listed day has at least one reading, so the divisor is never zero.
              classificationInfo[tableRow, 6] = ((sumDay[i] / dayAmounts[i]).ToString());
              classificationInfo[tableRow, 7] = countBelow[i].ToString();
              classificationInfo[tableRow, 8] = countInbetw[i].ToString();
              classificationInfo[tableRow, 9] = countModerate[i].ToString();
              classificationInfo[tableRow, 10] = countAbove[i].ToString();
              // The last column adds the moderate and vigorous counts together.
              classificationInfo[tableRow, 11] = (countModerate[i] + countAbove[i]).ToString();



              tableRow++;
            }

          objSheet[currentSheetCount - 1].get_Range("A3", "L" + (2 + 4 * dayCount)).Value2 = classificationInfo;
          objApp.Visible = true;
          objApp.UserControl = true;
        }
      catch (Exception e)
        {

          string theErrorMessage = "Error: ";
          theErrorMessage += e.Message;
          theErrorMessage += " Line: ";
          // Source names the application or object that raised the exception, and that is what
          // follows the Line label.
          theErrorMessage += e.Source;

          MessageBox.Show(theErrorMessage, "Error");
        }
    }
    #endregion

    #region UI Events
    private void buttonGraph_Click(object sender, System.EventArgs e)
    {
      // Exports machineData as it stands, so after processing the workbook holds only the filtered
      // readings.
      exportExcel(machineData);
    }

    private void checkedListBox1_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Selecting an item rebuilds the list, so the ticks return to the values computed from the
      // minimum hours.
      identifyDayStartEnd(machineData);
    }

    private void numericUpDown2_ValueChanged(object sender, System.EventArgs e)
    {
      // Re-ticks the day list against the new minimum hours.
      identifyDayStartEnd(machineData);
    }

    /// <summary>
    /// Splits the input into one array per calendar date, in order, each cut to that day's reading
    /// count. Each working array is first sized for the whole input and then copied into a trimmed
    /// one. The input must not be empty, because its first reading sets the starting date.
    /// </summary>
    private DataPoint[][] generateGraphInputData(DataPoint[] inputData)
    {
      DataPoint[][] dataArraySort = new DataPoint[getNumberOfDays(inputData) + 1][];
      DateTime currentDay = inputData[0].getDate().Date;
      int[] dayAmounts = new int[getNumberOfDays(inputData) + 1];
      int dayCount = 0;
      int dayPointCount = 0;
      int lastPoint = 0;
      // Set the working day to be the first day, and store the start of the day

      dataArraySort[0] = new DataPoint[inputData.Length];
      // Cycle through every datapoint in the system:
      for (int i = 0; i < inputData.Length; i++)
        {
          // check if the data is at a new day
          if (inputData[i].getDate().Date != currentDay)
            {

              // if so, this is a new day, hence we can store the time of the day as being the length of time multiplied by most recent data point, this gives the day times for all days up to the second last day.
              dayCount++;
              dataArraySort[dayCount] = new DataPoint[inputData.Length];
              dayAmounts[dayCount - 1] = i - lastPoint;
              currentDay = inputData[i].getDate().Date;
              lastPoint = i;
              // increment the day counter.
              dayPointCount = 0;
            }
          // dayPointCount restarts at 0 on each new date, so each day's array is filled from its
          // start.
          dataArraySort[dayCount][dayPointCount] = inputData[i];
          dayPointCount++;

        }
      // deal with the last day
      dayAmounts[dayCount] = inputData.Length - lastPoint;

      // cut the arrays down to size;
      DataPoint[][] dataArraySortSmall = new DataPoint[dayCount + 1][];
      for (int i = 0; i < dayCount + 1; i++)
        {
          dataArraySortSmall[i] = new DataPoint[dayAmounts[i]];
          for (int j = 0; j < dayAmounts[i]; j++)
            {
              dataArraySortSmall[i][j] = dataArraySort[i][j];
            }
        }
      // the new sorted by day array is in dataArraySortSmall
      return dataArraySortSmall;
    }
    #endregion

    private void headerInfoBox_DragEnter(object sender, DragEventArgs e)
    {
      // Only file drops are accepted, and only while no load is running; otherwise the effect is
      // not set here.
      if (e.Data.GetDataPresent(DataFormats.FileDrop, false) && !backgroundWorkerFileLoad.IsBusy) e.Effect = DragDropEffects.All;

    }

    private void headerInfoBox_DragDrop(object sender, DragEventArgs e)
    {
      // Only the first dropped file is loaded. From there it follows the same path as
      // openDialog_FileOk, with the dropped path as loadFileName.
      string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
      if (!File.Exists(files[0]))
        {
          MessageBox.Show("File does not exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          button1.Enabled = true;
          button2.Enabled = true;
          exportToolStripMenuItem.Enabled = true;
          loadToolStripMenuItem.Enabled = true;
        }
      else
        {
          button1.Enabled = false;
          button2.Enabled = false;
          loadToolStripMenuItem.Enabled = false;
          exportToolStripMenuItem.Enabled = false;
          optionsPanel.Enabled = false;
          loadFileName = files[0];
          loadProgressBar.Value = 0;
          loadProgressBar.Maximum = 100;
          backgroundWorkerFileLoad.WorkerReportsProgress = true;
          backgroundWorkerFileLoad.RunWorkerAsync();
        }

    }

    private void numericUpDown4_ValueChanged(object sender, EventArgs e)
    {
      this.label7.Text = "Light Range > " + numericUpDown4.Value + " <=";
      // Raising the next control's minimum keeps the light band above the sedentary cut point.
      // NumericUpDown lifts its value up to a new minimum that is above it, which raises that
      // control's own ValueChanged and passes the change on to numericUpDown6.
      this.numericUpDown5.Minimum = numericUpDown4.Value+1;
    }

    private void numericUpDown5_ValueChanged(object sender, EventArgs e)
    {
      this.label8.Text = "Moderate Range > " + numericUpDown5.Value + " <=";
      // Applies the same rule one band up, keeping the moderate cut point above the light one.
      this.numericUpDown6.Minimum = numericUpDown5.Value + 1;
    }

    private void numericUpDown6_ValueChanged(object sender, EventArgs e)
    {
      // The vigorous band has no upper cut point, so only the label changes.
      this.label9.Text = "Vigorous Range > " + numericUpDown6.Value;
    }

    private void button3_Click(object sender, EventArgs e)
    {
    }
  }
}
