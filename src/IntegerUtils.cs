/*
 * Lets a 32-bit value be read or written as two overlapping 16-bit halves.
 */
namespace branelor {
	using System.Runtime.InteropServices;

	public sealed class IntegerUtils {
		[StructLayout(LayoutKind.Explicit)]
		public struct DwordUnion {
			[FieldOffset(0)]
			public uint Value;
			/// <summary>
			/// On little-endian hardware, Value 0x12345678 gives Low 0x5678 and High 0x1234.
			/// </summary>
			[FieldOffset(0)]
			public ushort Low;
			[FieldOffset(2)]
			public ushort High;
		}

	} //end 'IntegerUtils' class.

} //end 'branelor' namespace.
