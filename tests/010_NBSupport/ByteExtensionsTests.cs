/*
 * Checks the byte bit helpers: bit 0 is the least significant, SetBit returns a new value, and
 * indexes outside 0 to 7 throw.
 */
using System;
using IXTERIO;
using Xunit;

namespace Pelravel.Tests.NBSupport
{
    public class ByteExtensionsTests
    {
        [Fact]
        public void BitsAreReadAndWrittenFromTheLeastSignificantAndOutOfRangeThrows()
        {
            byte b = 0x02;
            Assert.True(b.GetBit(1));
            Assert.False(b.GetBit(0));
            // Setting bits 7 and 0 on 0x02 gives 0x80 + 0x02 + 0x01 = 0x83, and b itself stays
            // 0x02 for the next line.
            Assert.Equal(0x83, b.SetBit(7, true).SetBit(0, true));
            Assert.Equal(0x00, b.SetBit(1, false));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.GetBit(8));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.SetBit(-1, true));
        }
    }
}
