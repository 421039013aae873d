/*
 * Byte bit helpers: GetBit tests bit 0 to 7, with 0 the lowest bit, and SetBit returns the byte
 * with that bit set or cleared; any other index throws ArgumentOutOfRangeException.
 */
namespace IXTERIO {
	using System;

	public static class ByteExtensions {
		public static bool GetBit(this byte b, int index) {
			if ( index < 0 || index > 7) { throw new ArgumentOutOfRangeException(); }
	
			return (b & (1 << index)) != 0;
		}
		public static byte SetBit(this byte b, int index, bool value) {
			if ( index < 0 || index > 7 ) { throw new ArgumentOutOfRangeException(); }
		
			if ( value ) {
				b = (byte) (b|(1 << index));
			} else { 
				b = (byte) (b&~(1 << index));
			}
		
			return b;
		}
	}
}
