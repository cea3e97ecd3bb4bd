/*
 * Converts between primitive values and their bytes in a chosen byte order, on top of
 * BitConverter, which works in the host's order. Each reader takes a byte array or a BinaryData,
 * plus a start index and a source order. The BinaryData's backing array is used directly. Each
 * writer produces bytes in a target order, or copies them into place through GetBytes. Little, Big
 * and System are handled explicitly, and any other value falls into the Big branch. Little is the
 * default everywhere, and the unsigned and char overloads reuse the signed paths by casting.
 */
using System;
using System.Linq;
using System.Net;

namespace Brivizo
{
    public class BinConverter
    {
        /// <summary>
        /// Host byte order, read once in the static constructor. Every branch below compares the
        /// requested order against it to decide whether the bytes must be swapped.
        /// </summary>
        static bool isLittleEndian;

        static BinConverter()
        {
            isLittleEndian = BitConverter.IsLittleEndian;
        }

        public static bool IsLittleEndian
        {
            get
            {
                return isLittleEndian;
            }
        }

        /// <summary>
        /// Maps the host order to Little or Big and never returns System, so callers get a concrete
        /// order they can store or compare.
        /// </summary>
        public static Endian SystemEndian
        {
            get
            {
                return isLittleEndian ? Endian.Little : Endian.Big;
            }
        }

        /// <summary>
        /// The cast keeps the bit pattern in an unchecked context: the little-endian bytes FF FF
        /// read as the short -1 and come back as 65535.
        /// </summary>
        public static ushort ToUInt16(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return (ushort)ToInt16(data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Reads from the BinaryData's backing array, so the bounds are those of the array, not of
        /// the BinaryData's logical Length.
        /// </summary>
        public static ushort ToUInt16(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return ToUInt16(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Little on a little-endian host, and System on any host, read the bytes as BitConverter
        /// finds them. The remaining cases reorder them first.
        /// </summary>
        public static short ToInt16(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.ToInt16(data, startIndex);
                    }
                    else
                    {
                        // On a big-endian host the two bytes are copied into a new array in
                        // reverse order, so that BitConverter's host-order read yields the
                        // little-endian value. This needs index startIndex + 1 to exist.
                        return BitConverter.ToInt16(new byte[]
                        {
                            data[startIndex + 1],
                            data[startIndex + 0]
                        }, 0);
                    }
                // Any order not listed is treated as big-endian. BitConverter reads in host order,
                // and NetworkToHostOrder swaps the bytes on a little-endian host and leaves them
                // alone on a big-endian one, so bytes 01 02 give 0x0102 = 258 on either host.
                case Endian.Big:
                default:
                    return IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, startIndex));
                case Endian.System:
                    return BitConverter.ToInt16(data, startIndex);
            }
        }

        public static short ToInt16(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return ToInt16(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Unsigned read through the signed path: bytes 00 00 00 80 read little-endian give
        /// int.MinValue, which the cast turns into 2147483648.
        /// </summary>
        public static uint ToUInt32(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return (uint)ToInt32(data, startIndex, sourceEndian);
        }

        public static uint ToUInt32(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return ToUInt32(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Same scheme as ToInt16 with four bytes. The reversed copy on big-endian hosts touches
        /// startIndex through startIndex + 3.
        /// </summary>
        public static int ToInt32(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.ToInt32(data, startIndex);
                    }
                    else
                    {
                        return BitConverter.ToInt32(new byte[] { data[startIndex + 3], data[startIndex + 2], data[startIndex + 1], data[startIndex + 0] }, 0);
                    }
                case Endian.Big:
                default:
                    return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, startIndex));
                case Endian.System:
                    return BitConverter.ToInt32(data, startIndex);
            }
        }

        public static int ToInt32(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return ToInt32(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// IPAddress.NetworkToHostOrder has only integer overloads, so floats are swapped by
        /// building a reversed copy of their four bytes before BitConverter reinterprets them.
        /// </summary>
        public static float ToSingle(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.ToSingle(data, startIndex);
                    }
                    else
                    {
                        return BitConverter.ToSingle(new byte[] { data[startIndex + 3], data[startIndex + 2], data[startIndex + 1], data[startIndex + 0] }, 0);
                    }
                // Big, or an unknown order: the bytes are swapped on a little-endian host and read
                // as they are on a big-endian host, where the stored order already matches.
                case Endian.Big:
                default:
                    if (isLittleEndian)
                    {
                        return BitConverter.ToSingle(new byte[] { data[startIndex + 3], data[startIndex + 2], data[startIndex + 1], data[startIndex + 0] }, 0);
                    }
                    else
                    {
                        return BitConverter.ToSingle(data, startIndex);
                    }
                case Endian.System:
                    return BitConverter.ToSingle(data, startIndex);
            }
        }

        public static float ToSingle(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return ToSingle(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Eight-byte version of ToSingle. The reversal lists the bytes from startIndex + 7 down to
        /// startIndex, so all eight must lie inside the array.
        /// </summary>
        public static double ToDouble(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.ToDouble(data, startIndex);
                    }
                    else
                    {
                        return BitConverter.ToDouble(new byte[]
                        {
                            data[startIndex + 7],
                            data[startIndex + 6],
                            data[startIndex + 5],
                            data[startIndex + 4],
                            data[startIndex + 3],
                            data[startIndex + 2],
                            data[startIndex + 1],
                            data[startIndex + 0]
                        }, 0);
                    }
                case Endian.Big:
                default:
                    if (isLittleEndian)
                    {
                        return BitConverter.ToDouble(new byte[]
                        {
                            data[startIndex + 7],
                            data[startIndex + 6],
                            data[startIndex + 5],
                            data[startIndex + 4],
                            data[startIndex + 3],
                            data[startIndex + 2],
                            data[startIndex + 1],
                            data[startIndex + 0]
                        }, 0);
                    }
                    else
                    {
                        return BitConverter.ToDouble(data, startIndex);
                    }
                case Endian.System:
                    return BitConverter.ToDouble(data, startIndex);
            }
        }

        public static double ToDouble(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return ToDouble(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// BitConverter treats any nonzero byte as true, so 0x02 reads as true. Byte order does not
        /// apply to a single byte.
        /// </summary>
        public static bool ToBoolean(byte[] data, int startIndex)
        {
            return BitConverter.ToBoolean(data, startIndex);
        }

        public static bool ToBoolean(BinaryData data, int startIndex)
        {
            return ToBoolean(data.Data, startIndex);
        }

        /// <summary>
        /// The cast preserves the bits: eight FF bytes read little-endian give -1 and then
        /// ulong.MaxValue.
        /// </summary>
        public static ulong ToUInt64(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return (ulong)ToInt64(data, startIndex, sourceEndian);
        }

        public static ulong ToUInt64(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return ToUInt64(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// Follows the ToInt16 pattern with eight bytes. NetworkToHostOrder has a long overload, so
        /// the big-endian case needs no manual copy.
        /// </summary>
        public static long ToInt64(byte[] data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.ToInt64(data, startIndex);
                    }
                    else
                    {
                        return BitConverter.ToInt64(new byte[]
                        {
                            data[startIndex + 7],
                            data[startIndex + 6],
                            data[startIndex + 5],
                            data[startIndex + 4],
                            data[startIndex + 3],
                            data[startIndex + 2],
                            data[startIndex + 1],
                            data[startIndex + 0]
                        }, 0);
                    }
                case Endian.Big:
                default:
                    return IPAddress.NetworkToHostOrder(BitConverter.ToInt64(data, startIndex));
                case Endian.System:
                    return BitConverter.ToInt64(data, startIndex);
            }
        }

        public static long ToInt64(BinaryData data, int startIndex, Endian sourceEndian = Endian.Little)
        {
            return ToInt64(data.Data, startIndex, sourceEndian);
        }

        /// <summary>
        /// A single byte, 1 for true and 0 for false, so no order is involved.
        /// </summary>
        public static byte[] GetBytes(bool value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// A char is written as its 16-bit UTF-16 code unit through the short path, so 'A' (0x41)
        /// in Big order becomes 00 41.
        /// </summary>
        public static byte[] GetBytes(char value, Endian targetEndian = Endian.Little)
        {
            return GetBytes((short)value, targetEndian);
        }

        /// <summary>
        /// Returns a new two-byte array. For Big, HostToNetworkOrder swaps the value on a
        /// little-endian host, so that GetBytes, which writes in host order, emits the most
        /// significant byte first: 258 becomes 01 02.
        /// </summary>
        public static byte[] GetBytes(short value, Endian targetEndian = Endian.Little)
        {
            switch (targetEndian)
            {
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        // On a big-endian host the host-order bytes are reversed with LINQ into a
                        // new array to put the least significant byte first.
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.Big:
                default:
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Four-byte version of the short path: 1 becomes 00 00 00 01 in Big order and 01 00 00 00
        /// in Little order.
        /// </summary>
        public static byte[] GetBytes(int value, Endian targetEndian = Endian.Little)
        {
            switch (targetEndian)
            {
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.Big:
                default:
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Eight-byte version. The Big case relies on the long overload of HostToNetworkOrder.
        /// </summary>
        public static byte[] GetBytes(long value, Endian targetEndian = Endian.Little)
        {
            switch (targetEndian)
            {
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.Big:
                default:
                    return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Big is listed first together with default, so an unknown order writes big-endian bytes
        /// here too. Float has no HostToNetworkOrder overload, so the host-order bytes are reversed
        /// instead when the host is little-endian.
        /// </summary>
        public static byte[] GetBytes(float value, Endian targetEndian = Endian.Little)
        {
            switch (targetEndian)
            {
                case Endian.Big:
                default:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                    else
                    {
                        return BitConverter.GetBytes(value);
                    }
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Same scheme as the float overload with eight bytes: 1.0 in Big order yields 3F F0 00 00
        /// 00 00 00 00.
        /// </summary>
        public static byte[] GetBytes(double value, Endian targetEndian = Endian.Little)
        {
            switch (targetEndian)
            {
                case Endian.Big:
                default:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                    else
                    {
                        return BitConverter.GetBytes(value);
                    }
                case Endian.Little:
                    if (isLittleEndian)
                    {
                        return BitConverter.GetBytes(value);
                    }
                    else
                    {
                        return BitConverter.GetBytes(value).Reverse().ToArray();
                    }
                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Unsigned values reuse the signed writers by casting, which keeps the bits, so 65535 goes
        /// out as FF FF, the same as -1.
        /// </summary>
        public static byte[] GetBytes(ushort value, Endian targetEndian = Endian.Little)
        {
            return GetBytes((short)value, targetEndian);
        }

        public static byte[] GetBytes(uint value, Endian targetEndian = Endian.Little)
        {
            return GetBytes((int)value, targetEndian);
        }

        public static byte[] GetBytes(ulong value, Endian targetEndian = Endian.Little)
        {
            return GetBytes((long)value, targetEndian);
        }

        /// <summary>
        /// Stores 1 or 0 at index, with no range check beyond the array's own.
        /// </summary>
        public static void WriteBytes(byte[] dest, int index, bool value)
        {
            dest[index] = value ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// Writes through the BinaryData indexer, which indexes the backing array directly.
        /// </summary>
        public static void WriteBytes(BinaryData dest, int index, bool value)
        {
            dest[index] = value ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// Builds the bytes with GetBytes and copies exactly two of them. Buffer.BlockCopy throws
        /// ArgumentException if index + 2 runs past the end of dest.
        /// </summary>
        public static void WriteBytes(byte[] dest, int index, short value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest, index, 2);
        }

        /// <summary>
        /// Targets the BinaryData's backing array, so the limit is the array length rather than the
        /// logical Length.
        /// </summary>
        public static void WriteBytes(BinaryData dest, int index, short value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest.Data, index, 2);
        }

        /// <summary>
        /// Four-byte copy. The int, uint and float overloads each write exactly four bytes starting
        /// at index.
        /// </summary>
        public static void WriteBytes(byte[] dest, int index, int value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest, index, 4);
        }

        public static void WriteBytes(BinaryData dest, int index, int value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest.Data, index, 4);
        }

        public static void WriteBytes(byte[] dest, int index, float value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest, index, 4);
        }

        public static void WriteBytes(BinaryData dest, int index, float value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest.Data, index, 4);
        }

        /// <summary>
        /// Eight-byte copy of the double's bytes in the target order.
        /// </summary>
        public static void WriteBytes(byte[] dest, int index, double value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest, index, 8);
        }

        public static void WriteBytes(BinaryData dest, int index, double value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest.Data, index, 8);
        }

        /// <summary>
        /// The ushort goes through the ushort GetBytes overload, which casts to short, and then two
        /// bytes are copied.
        /// </summary>
        public static void WriteBytes(byte[] dest, int index, ushort value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest, index, 2);
        }

        public static void WriteBytes(BinaryData dest, int index, ushort value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest.Data, index, 2);
        }

        /// <summary>
        /// A uint is written as the bits of the equivalent int, four bytes.
        /// </summary>
        public static void WriteBytes(byte[] dest, int index, uint value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest, index, 4);
        }

        public static void WriteBytes(BinaryData dest, int index, uint value, Endian targetEndian = Endian.Little)
        {
            Buffer.BlockCopy(GetBytes(value, targetEndian), 0, dest.Data, index, 4);
        }
    }
}
