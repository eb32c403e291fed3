/*
 * Checks Log1.MessageToContactID against a table of every mapped code, including the throw for an
 * unmapped one. It also tests Log1.Parse, Cmd1.GetCommandType and ReadId.Parse on bodies of
 * bracketed fields. The bodies go straight to the parsers, with no frame around them.
 */
using System;
using QuariRo.Neman.Common;
using Xunit;

namespace QuariRo.Tests.Neman
{
	/// <summary>
	/// LOG1 bodies (QuariRo.Neman.Common Log1): the code to Contact ID mapping and the parser's branches; the
	/// command code and READ_ID reply (Cmd1, ReadId).
	/// </summary>
	public class Log1Tests
	{
		/// <summary>
		/// Codes 37 and 40 are absent from the table; 37 is the code the next test expects to
		/// throw.
		/// </summary>
		[Theory]
		[InlineData(1, "R305")] [InlineData(2, "R753")] [InlineData(3, "R780")] [InlineData(4, "E627")]
		[InlineData(5, "R781")] [InlineData(6, "R401")] [InlineData(7, "E401")] [InlineData(8, "E782")]
		[InlineData(9, "E783")] [InlineData(10, "E331")] [InlineData(11, "E332")] [InlineData(12, "R370")]
		[InlineData(13, "E301")] [InlineData(14, "R301")] [InlineData(15, "E302")] [InlineData(16, "R302")]
		[InlineData(17, "E120")] [InlineData(18, "E121")] [InlineData(19, "E110")] [InlineData(20, "R110")]
		[InlineData(21, "E141")] [InlineData(22, "E142")] [InlineData(23, "E130")] [InlineData(24, "R130")]
		[InlineData(25, "E137")] [InlineData(26, "R137")] [InlineData(27, "E461")] [InlineData(28, "E350")]
		[InlineData(29, "R350")] [InlineData(30, "E118")] [InlineData(31, "E784")] [InlineData(32, "E751")]
		[InlineData(33, "R751")] [InlineData(34, "E321")] [InlineData(35, "R321")] [InlineData(36, "E602")]
		[InlineData(38, "R903")] [InlineData(39, "E785")] [InlineData(41, "R786")]
		public void MessageToContactID_MapsEachCode(int code, string contactId)
		{
			Assert.Equal(contactId, Log1.MessageToContactID((Log1Msg)code));
		}

		[Fact]
		public void MessageToContactID_CodeWithoutMapping_Throws()
		{
			Assert.Throws<ArgumentOutOfRangeException>(() => Log1.MessageToContactID((Log1Msg)37));
		}

		[Fact]
		public void Parse_ReadsRankCodeAndArguments()
		{
			// Fields are read in order as rank, message code and two arguments; code 23 is
			// LOG_ALARM_SENSOR.
			var log1 = Log1.Parse("(5)(23)(1)(2)");

			Assert.Equal(5u, log1.Rank);
			Assert.Equal(Log1Msg.LOG_ALARM_SENSOR, log1.Message);
			Assert.Equal(1, log1.Arg1);
			Assert.Equal(2, log1.Arg2);
		}

		[Theory]
		[InlineData("(5)(23)(1)")]
		[InlineData("(5)(23)(100000)")]
		public void Parse_TooShortOrTooFewFields_Throws(string body)
		{
			// Assert.Throws matches the exact type, so these bodies must be rejected with the base
			// Exception, not a subclass.
			Assert.Throws<Exception>(() => Log1.Parse(body));
		}

		[Theory]
		[InlineData("(01)", Cmd1Type.READ_ID)]
		[InlineData("(05)", Cmd1Type.UNKNOWN)]
		public void Cmd1_GetCommandType_GivesUnknownForAnUndefinedCode(string message, Cmd1Type type)
		{
			// An undefined command code falls back to UNKNOWN instead of throwing.
			Assert.Equal(type, Cmd1.GetCommandType(message));
		}

		[Fact]
		public void ReadId_Parse_ReadsEachByteAtItsOffset()
		{
			// The serial number is two hex bytes with the low one first: (34)(12) gives 0x1234 =
			// 4660. Revision, family and upgrade each take one byte after it.
			Assert.Equal("ReadId SerNum:4660 Revision:5 Family:7 Upgrade:9", ReadId.Parse("(01)(34)(12)(05)(07)(09)").ToString());
		}

		[Fact]
		public void Parse_NonNumericField_Throws()
		{
			// A non-numeric field gives FormatException, unlike the short bodies above.
			Assert.Throws<FormatException>(() => Log1.Parse("(5)(AB)(1)(2)"));
		}
	}
}
