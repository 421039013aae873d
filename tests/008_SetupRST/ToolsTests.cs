/*
 * Pins down ObjectDecoder's text for null, primitives, objects with and without properties, and
 * lists. It also checks that LogEntryFormatter emits fields in the order given, each followed by "
 * | ".
 */
using System.Collections.Generic;
using Interfaces.Logging;
using SetupRST.Tools;
using SetupRST.Tools.Logging;
using Xunit;

namespace Pelravel.Tests.SetupRST
{
    public class ToolsTests
    {
        class Named { public override string ToString() { return "named"; } }
        class Pair { public int A { get; set; } public string B { get; set; } }
        class Empty { }

        [Fact]
        public void ObjectDecoderWalksPropertiesAndFallsBack()
        {
            var decoder = new ObjectDecoder();
            Assert.Equal("Null", decoder.DecodeObjData(null));
            Assert.Equal("5", decoder.DecodeObjData(5));
            Assert.Equal("named", decoder.DecodeObjData(new Named()));
            // Each property becomes "{Name : value} " with its own trailing space.
            Assert.Equal("{A : 1} {B : x} ", decoder.DecodeObjData(new Pair { A = 1, B = "x" }));
            // Each list item is followed by a space. The pair's own trailing space plus that
            // separator gives two spaces before "7 ".
            Assert.Equal("{A : 1} {B : x}  7 ", decoder.DecodeObjData(new List<object> { new Pair { A = 1, B = "x" }, 7 }));
            Assert.Equal(typeof(Empty).ToString(), decoder.DecodeObjData(new Empty()));
            // A null property makes the walk throw; the object's own text is used instead.
            Assert.Equal(typeof(Pair).ToString(), decoder.DecodeObjData(new Pair { A = 1 }));
        }

        [Fact]
        public void LogEntryFormatterWritesTheFieldsInTheGivenOrder()
        {
            var formatter = new LogEntryFormatter(new[] { LogOutputField.MESSAGE, LogOutputField.LEVEL, LogOutputField.DATE_TIME }, "yyyy");
            // The "yyyy" format makes the date field exactly four digits.
            Assert.Matches(@"^text \| WARN \| \d{4} \| $", formatter.Format("text", LogLevel.WARN));
        }
    }
}
