// Stand-in for the WAMS main program, which loads the DSASequencer over COM.
// It does the host's part and no more: three panes whose handles it hands
// to the library, the menu that calls IDSASequencer, the two posted
// commands that open the property and status panes, and IsAactive/IsDirty
// in its title.
using System;
using System.Drawing;
using System.Windows.Forms;
using Welvitor;

namespace WamsHost
{
	public class HostForm : Form
	{
		private const int PropCommand = 0x8001;		// WM_APP + 1
		private const int StatusCommand = 0x8002;	// WM_APP + 2

		private IDSASequencer sequencer = new DSASequencer();
		private Panel sequencePane;
		private Panel propertyPane;
		private Panel statusPane;
		private bool sequenceOpen = false;
		private bool propertyOpen = false;
		private bool statusOpen = false;
		private Timer titleTimer = new Timer();

		public HostForm()
		{
			Text = "WAMS";
			ClientSize = new Size(900, 640);

			MainMenu menu = new MainMenu();
			MenuItem file = menu.MenuItems.Add("&File");
			file.MenuItems.Add("&New", new EventHandler(NewClick));
			file.MenuItems.Add("&Open...", new EventHandler(OpenClick));
			file.MenuItems.Add("Save &As...", new EventHandler(SaveAsClick));
			file.MenuItems.Add("&Close", new EventHandler(CloseClick));
			MenuItem run = menu.MenuItems.Add("&Run");
			run.MenuItems.Add("&Record...", new EventHandler(RecordClick));
			run.MenuItems.Add("&Play", new EventHandler(PlayClick));
			run.MenuItems.Add("P&ause", new EventHandler(PauseClick));
			run.MenuItems.Add("&Continue", new EventHandler(ContinueClick));
			run.MenuItems.Add("&Stop", new EventHandler(StopClick));
			run.MenuItems.Add("P&osition...", new EventHandler(PositionClick));
			Menu = menu;

			CreatePanes();

			titleTimer.Interval = 500;
			titleTimer.Tick += new EventHandler(UpdateTitle);
			titleTimer.Start();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			NewClick(this, e);
		}

		private void CreatePanes()
		{
			SuspendLayout();
			statusPane = new Panel();
			statusPane.Dock = DockStyle.Bottom;
			statusPane.Height = 180;
			statusPane.BorderStyle = BorderStyle.Fixed3D;
			propertyPane = new Panel();
			propertyPane.Dock = DockStyle.Right;
			propertyPane.Width = 420;
			propertyPane.BorderStyle = BorderStyle.Fixed3D;
			sequencePane = new Panel();
			sequencePane.Dock = DockStyle.Fill;
			sequencePane.BorderStyle = BorderStyle.Fixed3D;
			Controls.Add(sequencePane);
			Controls.Add(propertyPane);
			Controls.Add(statusPane);
			ResumeLayout();
			CreateControl();
		}

		private void ShowSequence()
		{
			sequencePane.Visible = propertyPane.Visible = statusPane.Visible = true;
			if(sequenceOpen)
				return;
			sequencer.CreateSequenceView(sequencePane.Handle, Handle, PropCommand, StatusCommand);
			sequenceOpen = true;
		}

		protected override void WndProc(ref Message m)
		{
			if(m.Msg == PropCommand)
			{
				if(!propertyOpen)
					sequencer.CreatePropertyView(propertyPane.Handle);
				propertyOpen = true;
				return;
			}
			if(m.Msg == StatusCommand)
			{
				if(!statusOpen)
					sequencer.CreateStatusView(statusPane.Handle);
				statusOpen = true;
				return;
			}
			base.WndProc(ref m);
		}

		private void UpdateTitle(object sender, EventArgs e)
		{
			Text = string.Format("WAMS - active: {0}, dirty: {1}", sequencer.IsAactive, sequencer.IsDirty);
		}

		private void NewClick(object sender, EventArgs e)
		{
			sequencer.NewSequence();
			ShowSequence();
		}

		private void OpenClick(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "WAMS Sequences (*.wam)|*.wam";
			if(dialog.ShowDialog(this) != DialogResult.OK)
				return;
			sequencer.LoadSequence(dialog.FileName);
			ShowSequence();
		}

		private string AskSaveFile(string filter, string extension)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = filter;
			dialog.DefaultExt = extension;
			return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
		}

		private void SaveAsClick(object sender, EventArgs e)
		{
			string file = AskSaveFile("WAMS Sequences (*.wam)|*.wam", "wam");
			if(file != null)
				sequencer.SaveSequenceAs(file);
		}

		private void CloseClick(object sender, EventArgs e)
		{
			sequencer.Close();

			// the panes go out of sight until a sequence is opened again
			sequencePane.Visible = propertyPane.Visible = statusPane.Visible = false;
		}

		private void RecordClick(object sender, EventArgs e)
		{
			string file = AskSaveFile("WAMS Recorded Files (*.wdt)|*.wdt", "wdt");
			if(file != null)
				sequencer.Record(file);
		}

		private void PlayClick(object sender, EventArgs e)
		{
			sequencer.Play();
		}

		private void PauseClick(object sender, EventArgs e)
		{
			sequencer.Pause();
		}

		private void ContinueClick(object sender, EventArgs e)
		{
			sequencer.Continue();
		}

		private void StopClick(object sender, EventArgs e)
		{
			sequencer.Stop();
		}

		private void PositionClick(object sender, EventArgs e)
		{
			Form dialog = new Form();
			dialog.Text = "Position";
			dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
			dialog.ClientSize = new Size(260, 100);
			TextBox longitude = AddField(dialog, "Longitude", 10);
			TextBox latitude = AddField(dialog, "Latitude", 40);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(90, 70);
			dialog.Controls.Add(ok);
			dialog.AcceptButton = ok;
			if(dialog.ShowDialog(this) == DialogResult.OK)
				sequencer.Position(longitude.Text, latitude.Text);
		}

		private static TextBox AddField(Form dialog, string name, int top)
		{
			Label label = new Label();
			label.Text = name;
			label.Location = new Point(10, top + 3);
			label.Width = 80;
			TextBox box = new TextBox();
			box.Name = name;
			box.Location = new Point(100, top);
			box.Width = 150;
			dialog.Controls.Add(label);
			dialog.Controls.Add(box);
			return box;
		}

		[STAThread]
		public static void Main()
		{
			Application.Run(new HostForm());
		}
	}
}
