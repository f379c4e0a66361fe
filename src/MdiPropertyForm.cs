/*
 * Hosts the property editor control in a form parented to a host window handle, and wires it to
 * help and to session state. The editor is frozen whenever the session leaves Idle, through
 * SessionStateChanged, and that subscription is removed in OnClose. Setting HelpFile to a
 * non-empty value subscribes once to the control's HelpChanged, so F1 help follows the control the
 * editor reports. A null or empty value unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Welvitor.Controls;
using Welvitor.SequenceLib;

namespace Welvitor
{
	/// <summary>
	/// Summary description for PropertyForm.
	/// </summary>
	/// 
	
	internal class MdiPropertyForm : MyMDIForm
	{
		System.Windows.Forms.HelpProvider helpProvider;
		private Welvitor.PropControl m_control;
		public MdiPropertyForm(IntPtr wHandle) : base(wHandle)
		{
			components = new System.ComponentModel.Container();

			helpProvider = new System.Windows.Forms.HelpProvider();

			// PropForm
			this.Name = "PropForm";
			this.Text = "Properties";

			m_control = new Welvitor.PropControl();
			
			m_control.Parent = this;

			helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.TableOfContents);
			helpProvider.SetHelpKeyword(this, "");
			helpProvider.SetShowHelp(this, true);

			SessionState.SessionStateChanged += new SessionStateEventHandler(this.SessionStateChanged);
		}	// End MdiPropertyForm()

		private void SessionStateChanged(SessionStateEventArgs e)
		{
			m_control.Freeze = (e.State != SessionStates.Idle);
		}

		protected override void OnClose()
		{
			// Removing with a new delegate instance works because delegate equality compares
			// target and method.
			SessionState.SessionStateChanged -= new SessionStateEventHandler(this.SessionStateChanged);
			base.OnClose();
		}

		internal void SetHelpTopic(Control control, string topic)
		{
			helpProvider.SetHelpKeyword(control, topic);
			helpProvider.SetShowHelp(control, true);
		}

		private void Control_HelpChanged(object sender, Welvitor.HelpChangedEventArgs e)
		{
			Control newControl = e.MyControl;

			// The previous control's keyword is cleared before the new one is set, so at most one
			// child control carries a topic at a time.
			if(previousHelpControl != null)
			{
				helpProvider.SetHelpKeyword(previousHelpControl, null);
				previousHelpControl = null;
			}

			if(newControl != null)
			{
				helpProvider.SetHelpNavigator(newControl, System.Windows.Forms.HelpNavigator.TableOfContents);
				// The form also takes the topic, so help requested on the form opens the current
				// control's page.
				helpProvider.SetHelpKeyword(this, e.Topic);
				helpProvider.SetShowHelp(this, true);
				helpProvider.SetHelpKeyword(newControl, e.Topic);
				helpProvider.SetShowHelp(newControl, true);
				previousHelpControl = newControl;
			}
			else
			{
				helpProvider.SetHelpKeyword(this, null);
			}
		}

		protected override HelpProvider ViewHelp
		{
			get { return helpProvider; }
		}

		internal PropControl PropControl
		{
			get
			{
				return m_control;
			}
		}

		private System.ComponentModel.Container components = null;
		private Control previousHelpControl = null;
		private bool helpSet = false;
		internal string HelpFile
		{
			set
			{
				helpProvider.HelpNamespace = value; 
				if(value != null && value.Length > 0)
				{
					// helpSet keeps the handler from being added twice; for example, two non-empty
					// HelpFile values in a row subscribe once.
					if(!helpSet)
					{
						m_control.HelpChanged += new Welvitor.HelpChangedEvent(this.Control_HelpChanged);
					}
					helpSet = true;
				}
				else
				{
					if(helpSet)
					{
						m_control.HelpChanged -= new Welvitor.HelpChangedEvent(this.Control_HelpChanged);
					}
					helpSet = false;
				}
			}
		}
	}	// End MdiPropertyForm
}
