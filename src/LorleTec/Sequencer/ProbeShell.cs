using System;
using Welvitor.SequenceEdit;

namespace Welvitor.Sequencer
{
	internal class ProbeShell
	{
		private int probe;

		internal ProbeShell(int probe)
		{
			this.probe = probe;
		}

		internal void Bind()
		{
		}

		internal void Close()
		{
		}

		internal void ArmProbe(TestItem root)
		{
		}

		internal void Record()
		{
		}

		internal void Stop()
		{
		}

		internal void Pause()
		{
		}

		internal void Continue()
		{
		}

		internal void ExecuteSingle()
		{
			Core.ExecSingleComplete();
		}

		internal void SetGPSPosition(string longitude, string latitude)
		{
		}

		internal string[] DialupList
		{
			get { return new string[0]; }
		}

		internal string[] NicList
		{
			get { return new string[0]; }
		}
	}
}
