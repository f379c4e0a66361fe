/*
 * Checks the edit rules of node properties. Edit does what the grid does: it validates the new
 * text, then updates the value only if validation did not cancel. Each list comes from a node
 * created on a fresh sequence.
 */
using Welvitor.SequenceEdit;
using Welvitor.SequenceLib;
using Xunit;

namespace Welvitor.Tests
{
	public class PropertyRuleTests
	{
		private static PropDataCollection Variables(string id)
		{
			new DSASequencer().NewSequence();
			return new UserTestNode(Core.ActiveSequence, Core.SequencerLibrary[id], true).PropertyList;
		}

		// the property grid's edit: validate, then update (PropControl.FinishEdit)
		private static bool Edit(PropDataCollection list, string variable, string content)
		{
			PropDataCollection.ValidatePropertyEventArgs args = new PropDataCollection.ValidatePropertyEventArgs(list[variable], true, content);
			list.CallValidateProperty(args);
			if(!args.Cancel)
				list[variable].Update(content);
			return !args.Cancel;
		}

		[Fact]
		public void IntegerKeepsItsRangeAndItsInfiniteOrDefault()
		{
			PropDataCollection list = Variables("HTTP_TEST");
			// 0 and 301 fall outside ConnectTimeout's range. Infinite and non-numeric text are
			// refused, and the value stays Default.
			Assert.False(Edit(list, "ConnectTimeout", "0"));
			Assert.False(Edit(list, "ConnectTimeout", "301"));
			Assert.False(Edit(list, "ConnectTimeout", "Infinite"));
			Assert.False(Edit(list, "ConnectTimeout", "ten"));
			Assert.Equal("Default", list["ConnectTimeout"].ToString());
			Assert.True(Edit(list, "ConnectTimeout", "45"));
			Assert.Equal("45", list["ConnectTimeout"].ToString());
			Assert.True(Edit(list, "ConnectTimeout", "Default"));
			// Default reads back as the number 10 through GetValue.
			Assert.Equal(10, ((PropIntegerItem)list["ConnectTimeout"]).GetValue);

			// RunTimes is the other way round: it takes Infinite but refuses Default.
			Assert.False(Edit(list, "RunTimes", "Default"));
			Assert.True(Edit(list, "RunTimes", "Infinite"));
			Assert.Equal("Infinite", list["RunTimes"].ToString());
		}

		[Fact]
		public void FloatKeepsItsRangeAndDefault()
		{
			PropDataCollection list = Variables("HTTP_TEST");
			// 0.05 and 3601 fall outside MaxTime's range of 0.1 to 3600, the range read from the
			// library in SequenceFileTests.
			Assert.False(Edit(list, "MaxTime", "0.05"));
			Assert.False(Edit(list, "MaxTime", "3601"));
			Assert.True(Edit(list, "MaxTime", "2.5"));
			Assert.Equal(2.5, ((PropFloatItem)list["MaxTime"]).GetValue);
			Assert.True(Edit(list, "MaxTime", "Default"));
			Assert.Equal("Default", list["MaxTime"].ToString());
		}

		[Fact]
		public void StringForbiddingEmptyGetsADashAndAllowingKeepsIt()
		{
			PropDataCollection list = Variables("HTTP_TEST");
			PropStringItem url = (PropStringItem)list["Url"];
			// Before AllowEmpty is set, the empty edit is accepted. Afterwards the same empty text
			// reads back as "" while AllowEmpty is true and as "-" when it is false, and the edit
			// is refused.
			Assert.True(Edit(list, "Url", ""));
			url.AllowEmpty = true;
			Assert.Equal("", url.GetValue);
			url.AllowEmpty = false;
			Assert.Equal("-", url.GetValue);
			Assert.False(Edit(list, "Url", ""));
		}

		[Fact]
		public void EnumTakesOnlyItsNames()
		{
			PropDataCollection list = Variables("DNS_TEST");
			Assert.True(Edit(list, "Family", "ahostsv6"));
			// The edit with an unknown name passes validation, but the value stays ahostsv6.
			Assert.True(Edit(list, "Family", "ahostsv8"));
			Assert.Equal("ahostsv6", list["Family"].ToString());
			Assert.Equal("ahostsv6", list["Family"].Value);

			// the name it lacks left the choice kept for a new list, and an empty list has none
			PropEnumItem family = (PropEnumItem)list["Family"];
			// A new list that still contains the current name keeps it chosen. An empty list
			// leaves AsString empty.
			family.Assign(new string[] {"ahosts", "ahostsv6"}, new string[] {"ahosts", "ahostsv6"});
			Assert.Equal("ahostsv6", family.CurrentName);
			family.Assign(new string[0], new string[0]);
			Assert.Equal("", family.AsString);
		}

		[Fact]
		public void PasswordIsShownAsStarsAndSavedAsItIs()
		{
			new DSASequencer().NewSequence();
			PropDataCollection list = new DeviceNode(Core.ActiveSequence, Core.SequencerLibrary["DEVICE_NODE"], true).PropertyList;
			Assert.True(Edit(list, "Password", "s3cret"));
			// The display is five stars for a six-character password, so the mask does not follow
			// the password's length. ToString keeps the real text.
			Assert.Equal("*****", list["Password"].AsString);
			Assert.Equal("s3cret", list["Password"].ToString());
			// The text "no" is stored as "false".
			Assert.True(Edit(list, "DialupAdapter", "no"));
			Assert.Equal("false", list["DialupAdapter"].ToString());
		}
	}
}
