using System;
using System.IO;
using Welvitor.SequenceEdit;
using Welvitor.SequenceLib;
using Xunit;

namespace Welvitor.Tests
{
	public class SequenceFileTests
	{
		[Fact]
		public void NewSequenceHoldsRootAndOneServiceModel()
		{
			DSASequencer sequencer = new DSASequencer();
			sequencer.NewSequence();

			TestItem root = Core.ActiveSequence.Root;
			Assert.Equal("ROOT", root.LibraryEntry.Id);
			Assert.Single(root.Nodes);
			Assert.IsType<ModelNode>(root.Nodes[0]);
			Assert.True(sequencer.IsAactive);
			Assert.False(sequencer.IsDirty);
		}
	}
}
