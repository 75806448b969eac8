/*
 * Reverses the byte order of 16, 32 and 64 bit integers and converts between network order, which
 * is big-endian, and host order. A swap happens only when BitConverter reports a little-endian
 * host; on a big-endian host values pass through unchanged. NetworkToHost and HostToNetwork do the
 * same thing, because reversing the bytes twice gives back the original value. Only ushort and
 * ulong have conversion helpers, while uint and int can only be swapped.
 */
using System;

namespace cydarel.proto.utils
{
    public static class Endian
    {
        public static ushort Swap( ushort val )
        {
            // The high byte moves low and the low byte moves high: 0x1234 becomes 0x3412.
            return (ushort)((((ushort)((val & 0xFF00) >> 8)) |
                            ((ushort)((val & 0x00FF) << 8))));
        }

        public static uint Swap( uint val )
        {
            // The two 16-bit halves are exchanged first and then the bytes within each half:
            // 0x11223344 becomes 0x33441122 and then 0x44332211.
            val = (val >> 16) | (val << 16);
            val = ((val & 0xFF00FF00) >> 8 ) | ((val & 0x00FF00FF) << 8);
            return val;
        }

        public static int Swap( int val )
        {
            // The int's bits are reinterpreted as a uint, swapped, and reinterpreted back, so the
            // sign is carried as a plain bit.
            return (int)Swap((uint)val);
        }

        public static ulong Swap( ulong val )
        {
            // The same halving approach in three stages of 32, 16 and 8 bits fully reverses all
            // eight bytes.
            val = (val >> 32) | (val << 32);
            val = ((val & 0xFFFF0000FFFF0000) >> 16) | ((val & 0x0000FFFF0000FFFF) << 16);
            val = ((val & 0xFF00FF00FF00FF00) >> 8) | ((val & 0x00FF00FF00FF00FF) << 8);
            return val;
        }

        public static ushort NetworkToHost( ushort val )
        {
            return BitConverter.IsLittleEndian ? Swap( val ) : val;
        }

        public static ushort HostToNetwork( ushort val )
        {
            return BitConverter.IsLittleEndian ? Swap( val ) : val;
        }

        public static ulong NetworkToHost( ulong val )
        {
            return BitConverter.IsLittleEndian ? Swap( val ) : val;
        }

        public static ulong HostToNetwork( ulong val )
        {
            return BitConverter.IsLittleEndian ? Swap( val ) : val;
        }
    }
}
