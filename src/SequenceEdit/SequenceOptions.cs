/*
 * A modal options dialog that loads export and status-view settings from Welvitor.Configuration
 * when it is built, and writes them back only when the caller invokes UpdateConfiguration. Each
 * export button opens a recorded file through OpenSourceFile and picks a destination through
 * GetTargetFolder. It then streams every result pair from the DsaOutput reader into an exporter.
 * lastFile and lastExportFolder carry over between exports within one dialog instance, so a later
 * browse starts where the previous one ended. Focus handlers on the line-count box detach the
 * dialog's Accept and Cancel buttons while that box has focus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using Welvitor.DataBase;
using Welvitor;

namespace Welvitor.SequenceEdit
{
	internal class SequenceOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage exportTab;
		private System.Windows.Forms.TabPage outputTab;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton utcTimeButton;
		private System.Windows.Forms.RadioButton localTimeButton;
		private System.Windows.Forms.CheckBox recordOutputCheck;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button exportCsvButton;
		private System.Windows.Forms.NumericUpDown numLinesEdit;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.Button exportQosButton;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Last source file that opened successfully; it seeds the open dialog and the default
		/// export folder, and is reset to null when opening fails.
		/// </summary>
		private string lastFile = null;
		/// <summary>
		/// Set from lastFile's directory the first time GetTargetFolder runs, then kept as the
		/// user's last chosen folder.
		/// </summary>
		private string lastExportFolder = null;

		internal SequenceOptions()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// set controls
			if (Welvitor.Configuration.Export.ExportTimeAsUTC)
				utcTimeButton.Checked = true;
			else 
				localTimeButton.Checked = true;
			recordOutputCheck.Checked = Welvitor.Configuration.StatusView.CreateLogFile;
			// NumberOfLines must lie within the 100..10000 range set in InitializeComponent,
			// otherwise assigning NumericUpDown.Value throws ArgumentOutOfRangeException.
			numLinesEdit.Value = Welvitor.Configuration.StatusView.NumberOfLines;

			// monitor focus to control return behavior
			numLinesEdit.GotFocus += new EventHandler(GotFocusEvent);
			numLinesEdit.LostFocus += new EventHandler(LostFocusEvent);

			helpProvider.HelpNamespace = Core.SequencerLibrary.HelpFile;
			helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
			helpProvider.SetHelpKeyword(this, Core.SequencerLibrary.HelpTools);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SequenceOptions));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.exportTab = new System.Windows.Forms.TabPage();
			this.exportQosButton = new System.Windows.Forms.Button();
			this.exportCsvButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.localTimeButton = new System.Windows.Forms.RadioButton();
			this.utcTimeButton = new System.Windows.Forms.RadioButton();
			this.outputTab = new System.Windows.Forms.TabPage();
			this.numLinesEdit = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.recordOutputCheck = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.tabControl.SuspendLayout();
			this.exportTab.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.outputTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numLinesEdit)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.exportTab);
			this.tabControl.Controls.Add(this.outputTab);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(306, 128);
			this.tabControl.TabIndex = 0;
			// 
			// exportTab
			// 
			this.exportTab.Controls.Add(this.exportQosButton);
			this.exportTab.Controls.Add(this.exportCsvButton);
			this.exportTab.Controls.Add(this.groupBox1);
			this.exportTab.Location = new System.Drawing.Point(4, 22);
			this.exportTab.Name = "exportTab";
			this.exportTab.Size = new System.Drawing.Size(298, 102);
			this.exportTab.TabIndex = 0;
			this.exportTab.Text = "Export";
			// 
			// exportQosButton
			// 
			this.exportQosButton.Location = new System.Drawing.Point(184, 56);
			this.exportQosButton.Name = "exportQosButton";
			this.exportQosButton.Size = new System.Drawing.Size(96, 23);
			this.exportQosButton.TabIndex = 3;
			this.exportQosButton.Text = "Export &QOS";
			this.exportQosButton.Click += new System.EventHandler(this.exportQosButton_Click);
			// 
			// exportCsvButton
			// 
			this.exportCsvButton.Location = new System.Drawing.Point(184, 24);
			this.exportCsvButton.Name = "exportCsvButton";
			this.exportCsvButton.Size = new System.Drawing.Size(96, 23);
			this.exportCsvButton.TabIndex = 2;
			this.exportCsvButton.Text = "Export &CSV";
			this.exportCsvButton.Click += new System.EventHandler(this.exportCsvButton_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.localTimeButton);
			this.groupBox1.Controls.Add(this.utcTimeButton);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(152, 72);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "CSV Time Format";
			// 
			// localTimeButton
			// 
			this.localTimeButton.Location = new System.Drawing.Point(16, 40);
			this.localTimeButton.Name = "localTimeButton";
			this.localTimeButton.TabIndex = 1;
			this.localTimeButton.Text = "Local Time";
			// 
			// utcTimeButton
			// 
			this.utcTimeButton.Checked = true;
			this.utcTimeButton.Location = new System.Drawing.Point(16, 16);
			this.utcTimeButton.Name = "utcTimeButton";
			this.utcTimeButton.Size = new System.Drawing.Size(112, 24);
			this.utcTimeButton.TabIndex = 0;
			this.utcTimeButton.TabStop = true;
			this.utcTimeButton.Text = "UTC (Actix)";
			// 
			// outputTab
			// 
			this.outputTab.Controls.Add(this.numLinesEdit);
			this.outputTab.Controls.Add(this.label1);
			this.outputTab.Controls.Add(this.recordOutputCheck);
			this.outputTab.Location = new System.Drawing.Point(4, 22);
			this.outputTab.Name = "outputTab";
			this.outputTab.Size = new System.Drawing.Size(298, 102);
			this.outputTab.TabIndex = 1;
			this.outputTab.Text = "Output Log";
			// 
			// numLinesEdit
			// 
			this.numLinesEdit.Location = new System.Drawing.Point(120, 48);
			this.numLinesEdit.Maximum = new System.Decimal(new int[] {
																																 10000,
																																 0,
																																 0,
																																 0});
			this.numLinesEdit.Minimum = new System.Decimal(new int[] {
																																 100,
																																 0,
																																 0,
																																 0});
			this.numLinesEdit.Name = "numLinesEdit";
			this.numLinesEdit.Size = new System.Drawing.Size(64, 20);
			this.numLinesEdit.TabIndex = 3;
			this.numLinesEdit.Value = new System.Decimal(new int[] {
																															 100,
																															 0,
																															 0,
																															 0});
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 50);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Number of lines";
			// 
			// recordOutputCheck
			// 
			this.recordOutputCheck.Location = new System.Drawing.Point(16, 16);
			this.recordOutputCheck.Name = "recordOutputCheck";
			this.recordOutputCheck.Size = new System.Drawing.Size(144, 24);
			this.recordOutputCheck.TabIndex = 0;
			this.recordOutputCheck.Text = "Record Status View";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(40, 144);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 1;
			this.okButton.Text = "&OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(120, 144);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "&Cancel";
			// 
			// helpButton
			// 
			this.helpButton.Location = new System.Drawing.Point(200, 144);
			this.helpButton.Name = "helpButton";
			this.helpButton.TabIndex = 3;
			this.helpButton.Text = "&Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "wdt";
			this.openFileDialog.Filter = "WAMS Recorded Files (*.wdt)|*.wdt";
			this.openFileDialog.RestoreDirectory = true;
			// 
			// SequenceOptions
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(306, 175);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SequenceOptions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WAMS Sequencer Options";
			this.tabControl.ResumeLayout(false);
			this.exportTab.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.outputTab.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numLinesEdit)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clears the form's default buttons so key presses stay with the focused number box.
		/// </summary>
		private void GotFocusEvent(object sender, EventArgs e)
		{
			AcceptButton = null;
			CancelButton = null;
		}

		/// <summary>
		/// Restores the default buttons once focus leaves the number box.
		/// </summary>
		private void LostFocusEvent(object sender, EventArgs e)
		{
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// A fresh delegate for the same target and method removes the original subscription,
			// because delegate equality compares target and method.
			numLinesEdit.GotFocus -= new EventHandler(GotFocusEvent);
			numLinesEdit.LostFocus -= new EventHandler(LostFocusEvent);
			base.OnClosing (e);
		}

		/// <summary>
		/// Copies the control states into the shared configuration; numLinesEdit.Value is always
		/// within 100..10000, so the conversion to int cannot overflow.
		/// </summary>
		internal void UpdateConfiguration()
		{
			Welvitor.Configuration.Export.ExportTimeAsUTC = utcTimeButton.Checked;
			Welvitor.Configuration.StatusView.CreateLogFile = recordOutputCheck.Checked;
			Welvitor.Configuration.StatusView.NumberOfLines = Convert.ToInt32(numLinesEdit.Value);
		}

		/// <summary>
		/// Returns an opened DsaOutput that the caller must Close, or null on cancel, an empty file
		/// name or a failed OpenForRead.
		/// </summary>
		private DsaOutput OpenSourceFile()
		{
			// Reset before each show so no directory or name from an earlier call lingers when
			// there is no starting file.
			openFileDialog.InitialDirectory = null;
			openFileDialog.FileName = null;

			// The first call starts from the configured output path; later calls start from the
			// last opened file.
			string file = lastFile == null ? Welvitor.Configuration.FilePathInfo.Output : lastFile;
			if (file != null)
			{
				openFileDialog.InitialDirectory = Path.GetDirectoryName(file);
				// The directory is used even if the file is gone; the name is preselected only
				// when the file still exists.
				if (File.Exists(file))
				{
					openFileDialog.FileName = Path.GetFileName(file);
				}
			}

			if (openFileDialog.ShowDialog() == DialogResult.Cancel)
				return null;
			if (openFileDialog.FileName.Length == 0)
				return null;

			lastFile = openFileDialog.FileName;

			DsaOutput dsaOutput = new DsaOutput();
			if (!dsaOutput.OpenForRead(lastFile))
			{
				// Cleared so the next browse falls back to the configured output path rather than
				// a file that failed to open.
				lastFile = null;
				return null;
			}

			return dsaOutput;
		}

		/// <summary>
		/// Relies on lastFile having been set by a successful OpenSourceFile; on cancel it returns
		/// false and leaves lastExportFolder unchanged.
		/// </summary>
		private bool GetTargetFolder()
		{
			if (lastExportFolder == null) lastExportFolder = Path.GetDirectoryName(lastFile);
			folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;
			folderBrowserDialog.SelectedPath = lastExportFolder;
			if (folderBrowserDialog.ShowDialog() == DialogResult.Cancel)
				return false;
			lastExportFolder = folderBrowserDialog.SelectedPath;
			return true;
		}

		/// <summary>
		/// Every early return after the source is opened closes it first.
		/// </summary>
		private void exportCsvButton_Click(object sender, EventArgs e)
		{
			// open the file for exporting
			DsaOutput output = OpenSourceFile();
			if (output == null)
				return;

			// get the target export folder
			if (!GetTargetFolder())
			{
				output.Close();
				return;
			}

			// create new exporter
			DsaExporter exporter = new DsaExporter();
			if (!exporter.RecordStart(lastExportFolder))
			{
				output.Close();
				return;
			}

			// export it
			string resultInstruction=null, resultText=null;
			// ReadNextResult fills both ref strings for each result and returns false once no
			// results remain.
			while (output.ReadNextResult(ref resultInstruction, ref resultText))
			{
				// The source file's base name tags each row; for example, lastFile
				// "C:\logs\run1.wdt" passes "run1".
				exporter.ExportCsvLog(Path.GetFileNameWithoutExtension(lastFile), resultInstruction, resultText);
			}

			// finish
			exporter.RecordStop();
			output.Close();

			System.Windows.Forms.MessageBox.Show("Export Complete", "CSV Export");
		}

		private void exportQosButton_Click(object sender, EventArgs e)
		{
			// open the file for exporting
			DsaOutput output = OpenSourceFile();
			if (output == null)
				return;

			// get the target export folder
			if (!GetTargetFolder())
			{
				output.Close();
				return;
			}

			// display the prefix dialog
			QOSPrefix prefixDialog = new QOSPrefix();
			// Shown modally after the folder is chosen; the export proceeds however the prefix
			// dialog is closed.
			prefixDialog.ShowDialog();

			// create new exporter
			Firehunter exporter = new Firehunter();
			if (!exporter.RecordStart(lastExportFolder))
			{
				output.Close();
				return;
			}

			// export it
			string resultInstruction=null, resultText=null;
			while (output.ReadNextResult(ref resultInstruction, ref resultText))
			{
				exporter.ExportItem(resultInstruction, resultText);
			}

			// finish
			output.Close();
			System.Windows.Forms.MessageBox.Show("Export Complete", "QOS Manager Export");
		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			// Opens the help file set in the constructor at the tools keyword.
			Help.ShowHelp(this, helpProvider.HelpNamespace, helpProvider.GetHelpKeyword(this));
		}
	}
}
