/*
 * Hosts the sequencer tree editor, filling the whole form, inside a form parented to a host window
 * handle. The constructor adds the control between SuspendLayout and ResumeLayout. It gives both
 * the form and the control table-of-contents help with an empty keyword. HelpFile and HelpTopic
 * later set the help file and the control's keyword. Dispose releases the component container
 * before the base class.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Welvitor.Controls;
using Welvitor.Sequencer;
using Welvitor.SequenceEdit;

namespace Welvitor
{
	/// <summary>
	/// Summary description for MdiSystemForm.
	/// </summary>
	internal class MdiSystemForm : MyMDIForm
	{
		private Welvitor.SequenceEdit.SequencerControl sequencerControl;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.ComponentModel.Container components = null;
		
		internal MdiSystemForm(IntPtr wHandle) : base(wHandle)
		{
			components = new System.ComponentModel.Container();

			sequencerControl = new Welvitor.SequenceEdit.SequencerControl();
			helpProvider = new System.Windows.Forms.HelpProvider();
			
			this.SuspendLayout();

			// sequencerControl
			sequencerControl.AllowDrop = true;
			sequencerControl.Dock = System.Windows.Forms.DockStyle.Fill;
			sequencerControl.Location = new System.Drawing.Point(0, 0);
			sequencerControl.Name = "sequencerControl";
			sequencerControl.TabIndex = 1;
			Controls.Add(sequencerControl);

			// MdiSystemForm
			Name				= "TempSystemForm";
			Text				= "WAMS Sequencer";

			this.ResumeLayout(false);

			helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.TableOfContents);
			helpProvider.SetHelpKeyword(this, "");
			helpProvider.SetShowHelp(this, true);

			helpProvider.SetHelpNavigator(sequencerControl, System.Windows.Forms.HelpNavigator.TableOfContents);
			helpProvider.SetHelpKeyword(sequencerControl, "");
			helpProvider.SetShowHelp(sequencerControl, true);
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		internal SequencerControl SequencerControl
		{
			get
			{
				return sequencerControl;
			}
		}

		internal string HelpFile
		{
			set
			{
				helpProvider.HelpNamespace = value; 
			}
		}

		protected override HelpProvider ViewHelp
		{
			get { return helpProvider; }
		}

		internal string HelpTopic
		{
			set
			{
				// Only the sequencer control gets this keyword; the form keeps the empty keyword
				// set in the constructor.
				helpProvider.SetHelpKeyword(sequencerControl, value);
			}
		}
	}	// End MdiSystemForm
}
