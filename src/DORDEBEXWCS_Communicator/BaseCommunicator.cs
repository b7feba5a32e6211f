/*
 * Base for PLC communicators: subclasses supply connection handling and raw byte and bit access by
 * string address, and the base layers typed reads and writes on top. The typed Read and Write
 * switch on a case-insensitive type name, decode or encode big-endian 16-bit and 32-bit integers
 * and fixed-length ASCII strings, and route booleans to the bit methods. Dispose only calls
 * Disconnect.
 */
using System.Buffers.Binary;
using System.Text;

namespace DORDEBEXWCS_Communicator
{
    public abstract class BaseCommunicator : IDisposable
    {
        protected BaseCommunicator(string ipAddress, int port)
        {
            IpAddress = ipAddress;
            Port = port;
        }

        public string IpAddress { get; }

        public int Port { get; }

        public abstract bool IsConnected { get; }

        public abstract bool Connect();

        public abstract void Disconnect();

        public abstract byte[] Read(string address, int length);

        public abstract bool ReadBit(string address);

        public abstract void Write(string address, byte[] data);

        public abstract void WriteBit(string address, bool value);

        /// <summary>
        /// Returns a boxed bool, short, int or string, and a null or unknown dataType throws.
        /// length is used only for "string"; "int" and "dint" read 2 and 4 bytes whatever length
        /// says.
        /// </summary>
        public object Read(string address, string dataType, int length)
        {
            switch (dataType?.ToLowerInvariant())
            {
                case "bool":
                    return ReadBit(address);
                case "int":
                    return BinaryPrimitives.ReadInt16BigEndian(Read(address, 2));
                case "dint":
                    return BinaryPrimitives.ReadInt32BigEndian(Read(address, 4));
                case "string":
                    // Trailing NUL and space padding is trimmed, so a 10-byte field holding "AB"
                    // followed by eight zero bytes reads back as "AB".
                    return Encoding.ASCII.GetString(Read(address, length)).TrimEnd('\0', ' ');
                default:
                    throw new Exception($"不支持的数据类型:{dataType}");
            }
        }

        /// <summary>
        /// Mirrors the typed Read: value is converted with Convert, so a value out of range for
        /// Int16 or Int32 throws before anything is sent.
        /// </summary>
        public void Write(string address, string dataType, object value, int length)
        {
            switch (dataType?.ToLowerInvariant())
            {
                case "bool":
                    WriteBit(address, Convert.ToBoolean(value));
                    break;
                case "int":
                    var word = new byte[2];
                    BinaryPrimitives.WriteInt16BigEndian(word, Convert.ToInt16(value));
                    Write(address, word);
                    break;
                case "dint":
                    var dword = new byte[4];
                    BinaryPrimitives.WriteInt32BigEndian(dword, Convert.ToInt32(value));
                    Write(address, dword);
                    break;
                case "string":
                    var text = Encoding.ASCII.GetBytes(Convert.ToString(value) ?? "");
                    // The field sent is always exactly length bytes: longer text is cut and
                    // shorter text is zero-padded, so "ABC" with length 5 goes out as 41 42 43 00
                    // 00.
                    var bytes = new byte[length];
                    Array.Copy(text, bytes, Math.Min(text.Length, length));
                    Write(address, bytes);
                    break;
                default:
                    throw new Exception($"不支持的数据类型:{dataType}");
            }
        }

        public void Dispose() => Disconnect();
    }
}
