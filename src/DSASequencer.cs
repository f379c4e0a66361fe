/*
 * COM-visible object through which a host application drives the sequencer. Each member forwards
 * straight to the matching static Core method, so every instance shares the same session.
 * CreateSequenceView has to come before the other view calls. It passes the host's post-back
 * handle and command IDs to Core.Initialize, and Core creates property and status views only once
 * a sequence view exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Welvitor.Controls;
using Welvitor.Sequencer;

namespace Welvitor
{
	/// <summary>
	/// Summary description for DSASequencer.
	/// </summary>
	/// 
	[Guid("07DF85F7-4D78-4ce4-9C48-EE2EE86E9E0F")]
	[ComVisible(true)]
	public class DSASequencer : IDSASequencer 
	{
		/// <summary>
		/// Public parameterless constructor, as COM creation requires.
		/// </summary>
		public DSASequencer()
		{}

		public void NewSequence()
		{
			Core.NewSetup();
		}

		public void LoadSequence(string planFile)
		{
			Core.OpenSetup(planFile);
		}

		public void SaveSequenceAs(string planFile)
		{
			Core.SaveSetup(planFile);
		}

		public void Close()
		{
			Core.CloseSetup();
		}

		public void CreateSequenceView(IntPtr wHandle, IntPtr postBackHandle, int propCommand, int statusCommand)
		{
			// Initialize runs first so that the tree's property-panel request can post to the host
			// window.
			Core.Initialize(postBackHandle, propCommand, statusCommand);
			Core.CreateSequenceView(wHandle);
		}

		public void CreatePropertyView(IntPtr wHandle)
		{
			Core.CreatePropertyView(wHandle);
		}

		public void CreateStatusView(IntPtr wHandle)
		{
			Core.CreateStatusView(wHandle);
		}

		public bool IsAactive
		{
			get
			{
				return(Core.IsActive);
			}
		}

		public bool IsDirty
		{
			get
			{
				return Core.IsDirty;
			}
		}

		public void Record(string sd5File)
		{
			Core.Record(sd5File);
		}

		public void Stop()
		{
			Core.Stop();
		}

		public void Pause()
		{
			Core.Pause();
		}

		public void Continue()
		{
			Core.Continue();
		}

		public void Play()
		{
			Core.Play();
		}

		public void Position(string longitude, string lattitude)
		{
			Core.SetGPSPosition(longitude, lattitude);
		}
		
		/// <summary>
		/// The main entry point for the DLL. Not used
		/// </summary>
		[STAThread]
		public static void Main()
		{		
		}//End Main
		
	}
}
