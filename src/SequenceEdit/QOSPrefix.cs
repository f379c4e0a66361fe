/*
 * Defines a small dialog that edits the shared export file prefix: the constructor copies the
 * current prefix into the text box, and closing the form writes the text back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Welvitor.SequenceEdit
{
	/// <summary>
	/// Summary description for QOSPrefix.
	/// </summary>
	public class QOSPrefix : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button;
		private System.Windows.Forms.TextBox textBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public QOSPrefix()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Overwrites the placeholder text set by InitializeComponent, so this must run after
			// it.
			textBox.Text = Welvitor.Configuration.Export.Prefix;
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

		protected override void OnClosed(EventArgs e)
		{
			// Runs on every close, however the form was dismissed, so an edit cannot be discarded;
			// the single button serves as both accept and cancel button.
			Welvitor.Configuration.Export.Prefix = textBox.Text;
			base.OnClosed (e);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBox = new System.Windows.Forms.TextBox();
			this.button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(152, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "QOS Manager File Prefix";
			// 
			// textBox
			// 
			this.textBox.Location = new System.Drawing.Point(136, 6);
			this.textBox.Name = "textBox";
			this.textBox.TabIndex = 1;
			this.textBox.Text = "textBox";
			// 
			// button
			// 
			this.button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button.Location = new System.Drawing.Point(88, 40);
			this.button.Name = "button";
			this.button.TabIndex = 2;
			this.button.Text = "&OK";
			// 
			// QOSPrefix
			// 
			this.AcceptButton = this.button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button;
			this.ClientSize = new System.Drawing.Size(250, 71);
			this.Controls.Add(this.button);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QOSPrefix";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "QOS Manager File Prefix";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
