/*
 * Coordinates one sequencer session through static state: the active sequence, the probe that runs
 * it, the output file and the view manager. The static constructor resolves resource paths and
 * builds the SystemViewManager before any other member is used. Each operation moves
 * SessionState.State through its steps: Loading or Saving then Idle, and Recording, Playing or
 * Paused back to Idle. Those transitions drive the views through SessionStateChanged, which
 * freezes editors outside Idle. NewSetup or OpenSetup has to run before recording, executing or
 * view creation, because those paths use _activeSequence and _probe without null checks.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using Welvitor.Controls;
using Microsoft.Win32;
using Welvitor.Sequencer;
using System.Threading;
using System.Windows.Forms;
using Welvitor.SequenceEdit;

namespace Welvitor
{
	/// <summary>
	/// Summary description for Core.
	/// </summary>
	/// 
	internal class Core
	{
		private static SystemViewManager _sysViews = null;

		/// <summary>
		/// Readonly paths, assigned only through PathDetection.SetPaths in the static constructor.
		/// </summary>
		private static readonly string _resourcePath;
		private static readonly string _userTestPath;
		private static readonly string _firehunterPath;
		
		private static SequenceTest _activeSequence = null;
		private static ProbeShell _probe = null;

		/// <summary>
		/// Remembers whether Recording or Playing was last started, so Continue can return to it
		/// after Pause.
		/// </summary>
		private static SessionStates _activeState;
		private static DataBase.DsaOutput _dsaOutputFile = null;
		private static DataBase.Firehunter _firehunter = null;

		private static Rectangle	_sequencerViewBounds = Rectangle.Empty;
		private static Rectangle	_propertyViewBounds = Rectangle.Empty;
		private static Rectangle	_statusViewBounds = Rectangle.Empty;
		
		private static TestLibrary _testLibrary = null;

		private static Thread _execThread = null;

		// INITIALIZE DATA

		static Core() 
		{
			// If detection fails, only a message box is shown. Construction continues with
			// whatever values SetPaths wrote to the out parameters.
			if(!PathDetection.SetPaths(out _userTestPath, out _resourcePath, out _firehunterPath))
			{
				MessageBox.Show("Can't find WAMS Sequencer resources", "WAMS Sequencer");
			}

			_sysViews = new Welvitor.SystemViewManager();
		}

		/// <summary>
		/// Stores the host window and command IDs that WelvitorInterop uses to post messages back.
		/// DSASequencer calls this just before creating the sequence view.
		/// </summary>
		internal static void Initialize(IntPtr postBackHandle, int propCommand, int statusCommand)
		{
			WelvitorInterop.AssignParentInfo(postBackHandle, propCommand, statusCommand);
		}

		[System.Diagnostics.Conditional("DEBUG")]
		static void DebugEmpty()
		{
		}

		[System.Diagnostics.Conditional("DEBUG")]
		static void DebugIdle()
		{
		}

		[System.Diagnostics.Conditional("DEBUG")]
		static void DebugEmptyOrIdle()
		{
		}

		/// <summary>
		/// Create a new setup
		/// </summary>
		internal static void NewSetup()
		{
			// transition to Loading.
			SessionState.State = 	SessionStates.Loading;
			
			// clear the focus
			Configuration.FilePathInfo.AssignProject(null);
			
			// A fresh probe is created and bound for each new setup.
			_probe = new ProbeShell(0);
			_probe.Bind();

			// create an empty sequence
			_activeSequence = new SequenceTest();
			
			// The sequence is built while the state is Loading, so the views stay frozen.
			// UpdateViews then reattaches the tree once Idle is set.
			_activeSequence.CreateDefaultTest();
			
			// transition to idle
			SessionState.State = SessionStates.Idle;

			_firehunter = null;

			_sysViews.UpdateViews();

			GC.Collect();
		}

		internal static void OpenSetup(string fileName)
		{
			// transition to Loading.
			SessionState.State = 	SessionStates.Loading;
			
			Configuration.FilePathInfo.AssignProject(fileName);
			
			_probe = new ProbeShell(0);
			_probe.Bind();

			_activeSequence = new Welvitor.SequenceEdit.SequenceTest();
			// Project is the ".wam" path rebuilt from fileName. If it cannot be loaded, a default
			// test is created instead, so a sequence always exists after OpenSetup.
			if(!_activeSequence.LoadSequence(Configuration.FilePathInfo.Project))
			{
				_activeSequence.CreateDefaultTest();
			}

			// transition to idle
			SessionState.State = SessionStates.Idle;

			_firehunter = null;

			_sysViews.UpdateViews();

			GC.Collect();
		}

		private static void SaveSetupInternal()
		{
			// With no sequence there is nothing to save, and the state is left unchanged.
			if(_activeSequence == null)
			{
				GC.Collect();
				return;
			}

			SessionState.State = SessionStates.Saving;

			// Writes to Configuration.FilePathInfo.Project, which is why SaveSetup(fileName)
			// assigns the project first. The Saving transition before it makes SystemViewManager
			// copy the current view bounds into Core.
			_activeSequence.SaveSequence(Configuration.FilePathInfo.Project);

			// transition to idle
			SessionState.State = SessionStates.Idle;
			GC.Collect();
		}
	
		/// <summary>
		/// Saves a setup to the default location
		/// </summary>
		internal static void SaveSetup()
		{
			SaveSetupInternal();
		}

		/// <summary>
		/// Saves a setup to a user specified location
		/// </summary>
		internal static void SaveSetup(string fileName)
		{
			Configuration.FilePathInfo.AssignProject(fileName);
			SaveSetupInternal();
		}

		// Close - Clear all the data
		internal static void CloseSetup()
		{
			// Closing always saves an existing sequence to the current project path before the
			// sequence is dropped.
			if(_activeSequence != null)
			{
				SessionState.State = SessionStates.Saving;
				_activeSequence.SaveSequence(Configuration.FilePathInfo.Project);
			}
			
			_activeSequence = null;

			// Same lock as SetGPSPosition, so a position update cannot use the probe while it is
			// being closed and cleared.
			lock(typeof(Core))
			{
				if(_probe != null)
				{
					_probe.Close();
					_probe = null;
				}
			}

			// The state goes from Saving straight to Empty without passing Idle. The status view
			// therefore gets Clear rather than StopRecord.
			SessionState.State = SessionStates.Empty;
			_firehunter = null;

			// try it here...so system views can close
			GC.Collect();
		}

		// System View Methods
		internal static void CreateSequenceView(IntPtr wHandle)
		{
			_sysViews.CreateSequencerView(wHandle);
		}

		internal static void CreatePropertyView(IntPtr wHandle)
		{
			_sysViews.CreatePropertyView(wHandle);
		}

		internal static void CreateStatusView(IntPtr wHandle)
		{
			_sysViews.CreateStatusView(wHandle);
		}

		internal static void ExecuteTest()
		{
			// Runs only from Idle, and only when the selected node is a UserTestNode.
			if (SessionState.State != SessionStates.Idle)
				return;

			TestItem selected = (TestItem) _activeSequence.SelectedNode;
			if(!(selected is UserTestNode))
				return;

			SessionState.State = SessionStates.Recording;

			// The probe runs the single test on its own thread. ExecSingleComplete clears this
			// reference and returns the state to Idle.
			_execThread = new Thread(new ThreadStart(_probe.ExecuteSingle));
			_execThread.Start(); 
		}

		internal static void ExecSingleComplete()
		{
			_execThread = null;
			SessionState.State = SessionStates.Idle;
		}

		// Sequence Methods
		// Record - Runs and captures
		internal static void Record(string sd5File)
		{
			if (SessionState.State != SessionStates.Idle)
				return;

			// The output location is stored first so that OutputFolder is available; it also
			// becomes the process current directory.
			Configuration.FilePathInfo.AssignOutput(sd5File);
			Directory.SetCurrentDirectory(Configuration.FilePathInfo.OutputFolder);

			SessionState.State = SessionStates.Recording;
			_activeState = SessionStates.Recording;
			
			// Deletes every .log, .err and .pip file in the output folder before arming, clearing
			// leftovers from earlier runs.
			string [] logFiles = Directory.GetFiles(Configuration.FilePathInfo.OutputFolder, "*.log");
			if(logFiles.Length > 0)
			{
				foreach(string log in logFiles)
				{
					File.Delete(log);
				}
			}

			logFiles = Directory.GetFiles(Configuration.FilePathInfo.OutputFolder, "*.err");
			if(logFiles.Length > 0)
			{
				foreach(string log in logFiles)
				{
					File.Delete(log);
				}
			}

			logFiles = Directory.GetFiles(Configuration.FilePathInfo.OutputFolder, "*.pip");
			if(logFiles.Length > 0)
			{
				foreach(string log in logFiles)
				{
					File.Delete(log);
				}
			}

			// Order: the probe is armed with the sequence root, then the output file is opened,
			// then recording starts. If OpenForWrite fails, recording still starts with DsaOutput
			// null.
			ActiveProbe.ArmProbe(ActiveSequence.Root);

			_dsaOutputFile = new DataBase.DsaOutput();
			if(! _dsaOutputFile.OpenForWrite())
			{
				_dsaOutputFile = null;
			}
			ActiveProbe.Record();
		}

		// Play - runs
		internal static void Play()
		{
			SessionState.State = SessionStates.Playing;
			_activeState = SessionStates.Playing;
		}

		// Stop - Used to stop either Record or Play
		internal static void Stop()
		{
			// Relies on declaration order: Playing, Recording and Paused come after Idle, so only
			// those states stop the probe.
			if (SessionState.State > SessionStates.Idle)
			{
				ActiveProbe.Stop();
			}

			SessionState.State = SessionStates.Idle;

			if(_dsaOutputFile != null)
			{
				_dsaOutputFile.Close();
				_dsaOutputFile = null;
			}

			_firehunter = null;
		}

		// Pause - suspends the state
		internal static void Pause()
		{
			ActiveProbe.Pause();
			SessionState.State = SessionStates.Paused;
		}

		// Continue - Resumes the state
		internal static void Continue()
		{
			ActiveProbe.Continue();
			// Restores Recording or Playing from _activeState. Before any Record or Play, it still
			// holds the enum default, Empty.
			SessionState.State = _activeState;
		}

		internal static void SetGPSPosition(string longitude, string lattitude)
		{
			lock(typeof(Core))
			{
				if (_probe == null)
					return;
				
				_probe.SetGPSPosition(longitude, lattitude);
			}
		}

		/// <summary>
		/// Access to the system view objecte
		/// </summary>
		internal static SystemViewManager SystemViewManager
		{
			get
			{
				return _sysViews;
			}
		}

		/// <summary>
		/// The current main window object
		/// </summary>
		internal static SequenceTest ActiveSequence
		{
			get
			{
				return _activeSequence;
			}
		}

		/// <summary>
		/// The Control object that control the test cache on the blade
		/// </summary>
		internal static ProbeShell ActiveProbe
		{
			get
			{
				return _probe;
			}
		}

		/// <summary>
		/// The base path for Essential Objects
		/// </summary>
		internal static string ResourceLocation
		{
			get
			{
				return _resourcePath;
			}
		}

		/// <summary>
		/// The base path for user objects
		/// </summary>
		internal static string UserTestPath
		{
			get
			{
				return _userTestPath;
			}
		}

		/// <summary>
		/// The current output object
		/// </summary>
		internal static DataBase.DsaOutput DsaOutput
		{
			get
			{
				return _dsaOutputFile;
			}
		}

		/// <summary>
		/// Activation State
		/// </summary>
		internal static bool IsActive
		{
			get
			{
				if(_activeSequence == null)
					return false;

				return _activeSequence.IsActive ;
			}
		}	

		internal static bool IsDirty
		{
			get
			{
				if(_activeSequence == null)
					return false;

				return _activeSequence.Dirty;
			}
			
		}	// End IsDirty

		internal static DataBase.Firehunter Firehunter
		{
			get
			{
				return _firehunter;
			}

			set
			{
				_firehunter = value;
			}
		}

		internal static Rectangle SequencerViewBounds
		{
			get
			{
				return _sequencerViewBounds;
			}

			set
			{
				_sequencerViewBounds = value;
			}
		}

		internal static Rectangle PropertyViewBounds
		{
			get
			{
				return _propertyViewBounds;
			}

			set
			{
				_propertyViewBounds = value;
			}
		}

		internal static Rectangle StatusViewBounds
		{
			get
			{
				return _statusViewBounds;
			}

			set
			{
				_statusViewBounds = value;
			}
		}

		internal static TestLibrary SequencerLibrary
		{
			get
			{
				return _testLibrary;
			}

			set
			{
				_testLibrary = value;
			}
		}

	    internal static bool CanRun
	    {
	        get
	        {
	            return SessionState.State == SessionStates.Idle;
	        }
	    }

	}	// End Core
}
