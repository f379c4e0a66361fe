/*
 * Declares the COM interface that DSASequencer implements: setup management, view creation from
 * host window handles, state queries, and the record and playback controls. The Guid attribute
 * fixes the identity that COM clients bind to.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvitor
{
	[Guid("6695BDCC-0071-4737-8C69-30ACC72B99E5")]
	public interface IDSASequencer
	{
		void NewSequence();
		void LoadSequence(string planFile);
		void SaveSequenceAs(string planFile);
		void Close();
		void CreateSequenceView(IntPtr wHandle, IntPtr postBackHandle, int propCommand, int statusCommand);
		void CreatePropertyView(IntPtr wHandle);
		void CreateStatusView(IntPtr wHandle);

		bool IsAactive
		{
			get;
		}

		bool IsDirty
		{
			get;
		}

		void Record(string sd5File);
		void Stop();
		void Pause();
		void Continue();
		void Play();
		void Position(string longitude, string lattitude);
	}
}
