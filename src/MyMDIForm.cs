using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Welvitor
{
		#region HiddenTextBox Class

		/// <summary>
		/// A totally useless but visible textbox that we can give the focus to to trick
		/// a control that is #childed to this view to give up it's focus. It's not hidden
		/// like it's name suggests.
		/// </summary>
		internal class HiddenTextBox : TextBox
		{
				/// <summary>
				/// At -100,-100 the box stays visible and can take focus but lies outside the
				/// client area.
				/// </summary>
				internal HiddenTextBox()
				{
						Top = -100;
						Left = -100;
						Visible = true;
				}

				protected override void WndProc( ref Message m )
				{
						switch( m.Msg )
						{
								// Key messages are copied to the parent and then still handled by
								// the box, so the parent sees keystrokes while focus is parked
								// here.
								case WinAPI.Constants.WM_KEYDOWN:
								case WinAPI.Constants.WM_KEYUP:
								case WinAPI.Constants.WM_CHAR:

										// send all key messages to the parent
										Message cm = m;
										// The box must already be parented before any key message
										// arrives.
										cm.HWnd = Parent.Handle;
										WinAPI.SendMessage( ref cm );
										break;
						}

						base.WndProc ( ref m );
				}

				protected override void OnGotFocus( EventArgs e )
				{
						// clear the box incase users expect it to work like a textfield...
						base.OnGotFocus( e );
						Text = "";
				}
		}
		#endregion

		#region MyMDIForm Class

		/// <summary>
		/// My replacement for the MDI stuff, which is horribly brain dead.
		/// </summary>
		class MyMDIForm : System.Windows.Forms.UserControl
		{
				/// <summary> 
				/// Required designer variable.
				/// </summary>
				private System.ComponentModel.Container components = null;
				/// <summary>
				/// A totally useless and invisible textbox that we use to steal
				/// focus from our controls.
				/// </summary>
				private HiddenTextBox hiddenBox = null;
				/// <summary>
				/// Stores the handle of the parent window
				/// </summary>
				private IntPtr parentHandle = IntPtr.Zero;
				/// <summary>
				/// It's own window handle
				/// </summary>
				private IntPtr wHandle = IntPtr.Zero;
				/// <summary>
				/// Stores it's current active state
				/// </summary>
				private bool isActive = false;

				/// <summary>
				/// constructor for this class
				/// </summary>
				/// <param name="parent">the handle of the parent window</param>
				internal MyMDIForm( IntPtr parent )
				{
						// parentHandle must be set before anything creates the handle, because
						// CreateParams reads it.
						parentHandle = parent;
						InitializeComponent();

						hiddenBox = new HiddenTextBox();
						// add hiddenBox to controls
						Controls.Add( hiddenBox );
						// Until the first deactivation records ActiveControl, activation gives
						// focus to the hidden box.
						lastControl = hiddenBox;

						SetBounds();
				}

				/// <summary> 
				/// Clean up any resources being used.
				/// </summary>
				protected override void Dispose( bool disposing )
				{
						if( disposing )
						{
								if( components != null )
								{
										components.Dispose();
								}
						}
						base.Dispose( disposing );
				}

				#region Component Designer generated code
				/// <summary> 
				/// Required method for Designer support - do not modify 
				/// the contents of this method with the code editor.
				/// </summary>
				private void InitializeComponent()
				{
						this.components = new System.ComponentModel.Container();
				}
				#endregion

				/// <summary>
				/// Sets our bounds as exactly the same as the parent window
				/// </summary>
				private void SetBounds()
				{
						WinAPI.Structs.RECT r = new WinAPI.Structs.RECT();
						WinAPI.GetClientRect( parentHandle, ref r );

						// The size is one pixel short of the client rect in each direction; a
						// 0,0,800,600 rect gives 799 by 599.
						SetBounds( r.left, r.top, r.right - r.left - 1, r.bottom - r.top - 1 );
				}

				/// <summary>
				/// Resizes to fit the parent window using proper size adjusting
				/// </summary>
				/// <param name="lParam"></param>
				private void SetBounds( IntPtr lParam )
				{
						// this has to be done because IE screws up the WM_SIZE message...
						int height = (int)( (uint)(Int32)lParam >> 16 );
						int width = (Int32)lParam & 0xFFFF;

						// The low word is the width and the high word the height. The uint cast
						// keeps the shift from sign-extending; 0x02580320 gives 800 by 600.
						SetBounds( 0, 0, width, height );
				}

				/// <summary>
				/// The create params of this child window.
				/// </summary>
				protected override CreateParams CreateParams
				{
						get
						{
								// Style and ExStyle are replaced outright, not combined with the
								// base values, and the window is parented to the native handle.
								CreateParams cp = base.CreateParams;
								// WS_EX_CONTROLPARENT | WS_EX_NOPARENTNOTIFY
								cp.ExStyle = 0x00010004;
								// WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN (a child without WS_VISIBLE stays unmapped on X11)
								cp.Style = 0x52000000;
								cp.Parent = parentHandle;
								return cp;
						}
				}

				protected override void OnHandleCreated( EventArgs e )
				{
						// override so that we know the window handle when it is created...
						base.OnHandleCreated( e );
						// wHandle stays Zero until the first handle exists; the Visible setter
						// relies on that.
						wHandle = Handle;
				}

				/// <summary>
				/// our window procedure
				/// </summary>
				/// <param name="m"></param>
				protected override void WndProc( ref Message m )
				{
						// shortcut to control mirrored to the windows message
						Control control = null;	

						switch( m.Msg )
						{
								// Each handled case returns instead of falling to the final base
								// call, so the message is never processed twice.
								case WinAPI.Constants.WM_SIZE:
				
										SetBounds( m.LParam );
										base.WndProc( ref m );
										// make us invalidate the whole window for some reason
										Invalidate( ClientRectangle );
										Refresh();

										// make sure the active control keeps the focus
										if( ActiveControl != null && !ActiveControl.Focused )
										{
												ActiveControl.Focus();
										}
										return;

								case WinAPI.Constants.WM_DESTROY:
										base.WndProc ( ref m );
										// OnClose runs after the window is destroyed; derived
										// forms detach their static handlers there.
										OnClose();
										return;

								case WinAPI.Constants.WM_ERASEBKGND:
										// Returning without base skips the default background
										// erase and repaints instead.
										Invalidate( ClientRectangle );
										return;

								case WinAPI.Constants.WM_NCPAINT:
										m.Result = IntPtr.Zero;
										Invalidate( ClientRectangle );
										Refresh();
										return;

								case WinAPI.Constants.WM_SETFOCUS:
										// Focus arrives only through Focus() or activation, never
										// through this message.
										return;

								case WinAPI.Constants.WM_MOUSEACTIVATE:
										control = Control.FromChildHandle( m.HWnd );

										control.Refresh();
										// 1 is MA_ACTIVATE, so a click activates the window and
										// the click is still delivered.
										m.Result = (IntPtr)1;
										return;
						
								case WinAPI.Constants.WM_ACTIVATE:

										// when we are activated we want to make sure focus goes where
										// it should/was last 		

										isActive = m.WParam != IntPtr.Zero;

										if( isActive )
										{	
												if( lastControl == null )
														control = hiddenBox;
												else
														control = lastControl;
												control.Focus();
										}
										else
										{
												lastControl = ActiveControl;
										}
										break;
						}				
						base.WndProc( ref m );
				}

				/// <summary>
				/// The view's help provider, for F1
				/// </summary>
				protected virtual HelpProvider ViewHelp
				{
						get { return null; }
				}

				/// <summary>
				/// F1 shows the help of the focused control or of the nearest parent that has some, as
				/// WM_HELP does on Windows (Mono sends no WM_HELP; its HelpProvider only pops up strings)
				/// </summary>
				protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
				{
						HelpProvider help = ViewHelp;
						// Without a help namespace, F1 goes through normal key processing.
						if( keyData != Keys.F1 || help == null || help.HelpNamespace == null )
								return base.ProcessCmdKey( ref msg, keyData );

						Control control = Control.FromChildHandle( msg.HWnd );
						// This walks up to the first control with ShowHelp set and stops at this
						// view. A box in a plain panel resolves to the panel only if that panel
						// shows help, and otherwise to the view.
						while( control != null && control != this && !help.GetShowHelp( control ) )
								control = control.Parent;
						// A handle outside any managed control chain falls back to this view.
						if( control == null ) control = this;

						// the keyword form: Mono shows nothing for the navigator forms
						Help.ShowHelp( control, help.HelpNamespace, help.GetHelpKeyword( control ) );
						return true;
				}

				/// <summary>
				/// the Close event
				/// </summary>
				internal event EventHandler Closed;

				protected virtual void OnClose()
				{
						if( Closed != null ) Closed( this, EventArgs.Empty );
				}

				/// <summary>
				/// Sets focus to this view. As per MSDN recommendations, returns true/false if this view
				/// succeeded at getting the focus.
				/// </summary>
				/// <returns></returns>
				internal bool Focus()
				{
						// This view counts as focused only while the hidden box has focus.
						if( Focused ) return true;

						// trick the control with focus into dumping it..
						lastControl = hiddenBox;

						if( isActive ) 
								hiddenBox.Focus();
						return Focused;
				}

				internal new bool Visible
				{
						get	{ return base.Visible; }
						set
						{ 
								// create it here 'cause some controls(ListView) don't like having 
								// their handle made for them. Plus it saves memory.
								if( value && wHandle == IntPtr.Zero ) 
								{
										CreateControl();
										PerformLayout();
								}
								base.Visible = value; 
						}
				}

				internal bool Focused
				{
						get	{ return hiddenBox.Focused; }
				}

				// handy to keep track of our child with focus
				private Control lastControl;
		}
		#endregion
}
