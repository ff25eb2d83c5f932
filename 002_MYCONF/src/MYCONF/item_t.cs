/*
 * Declares the sequential-layout item struct that the native calls fill and read: area, db, byte
 * and bit position, transport size, length, return code and a fixed 1024-byte buffer.
 */
using System.Runtime.InteropServices;
namespace MYCONF
{
    internal partial class ConnectConf
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct item_t
        {
            public byte area;
            public uint db;
            public byte transportSize;
            public uint bytepos;
            public byte bitpos;
            public uint length;
            public byte retCode;
            /// <summary>
            /// Marshalled inline as exactly 1024 bytes per item.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=1024)]
            public byte[] buf;
        }
    }
}
