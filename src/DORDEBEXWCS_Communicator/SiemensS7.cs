/*
 * Implements the communicator over S7 messaging to data blocks. Connect opens a TCP socket, sends
 * a COTP connection request and then a setup-communication job. Every read or write then parses a
 * "DBn.byte[.bit]" address, builds a 12-byte any-pointer and goes through Exchange, which frames
 * the job in a TPKT packet, matches the reply by its PDU reference and splits it into parameter
 * and data parts. All socket work runs under one lock, and any transport or framing failure closes
 * the connection, so IsConnected turns false and Connect must be called again.
 */
using System.ComponentModel;
using System.Net.Sockets;

namespace DORDEBEXWCS_Communicator
{
    [Description("西门子S7")]
    public class SiemensS7 : BaseCommunicator
    {
        /// <summary>
        /// Milliseconds, applied to the wait on the TCP connect and to socket send and receive.
        /// </summary>
        private const int Timeout = 3000;
        /// <summary>
        /// Written into the area byte of every any-pointer, so all access goes to the data block
        /// named in the address.
        /// </summary>
        private const byte AreaDb = 0x84;
        /// <summary>
        /// Transport sizes handed to ReadItem and WriteItem: bit access counts one bit, byte access
        /// counts length bytes.
        /// </summary>
        private const byte TsBit = 0x01;
        private const byte TsByte = 0x02;

        /// <summary>
        /// Guards client, stream and pduRef; connect, disconnect and every read and write take it,
        /// so jobs never interleave on the stream.
        /// </summary>
        private readonly object sync = new object();
        private TcpClient client;
        private NetworkStream stream;
        /// <summary>
        /// Incremented per job and echoed back by the PLC, and Exchange rejects a reply carrying a
        /// different value; as a ushort it wraps from 65535 to 0.
        /// </summary>
        private ushort pduRef;

        public SiemensS7(string ipAddress, int port) : base(ipAddress, port)
        {
        }

        /// <summary>
        /// Reflects only whether a stream is held; a dropped peer shows up on the next failed
        /// exchange, which closes and nulls the stream.
        /// </summary>
        public override bool IsConnected => stream != null;

        /// <summary>
        /// Returns true at once if a stream already exists. Otherwise a failure at any step
        /// (connect timeout, refused handshake, bad setup reply) disposes the socket and returns
        /// false instead of throwing.
        /// </summary>
        public override bool Connect()
        {
            lock (sync)
            {
                if (stream != null)
                {
                    return true;
                }
                try
                {
                    client = new TcpClient { ReceiveTimeout = Timeout, SendTimeout = Timeout, NoDelay = true };
                    // The connect is bounded by waiting on the task, because TcpClient's
                    // ReceiveTimeout and SendTimeout do not cover connecting.
                    if (!client.ConnectAsync(IpAddress, Port).Wait(Timeout))
                    {
                        throw new TimeoutException();
                    }
                    stream = client.GetStream();

                    // COTP connection request, TSAP 0x0100 -> 0x0101 (rack 0, slot 1), TPDU size 1024
                    SendTpkt(new byte[] { 0x11, 0xE0, 0x00, 0x00, 0x00, 0x01, 0x00, 0xC1, 0x02, 0x01, 0x00, 0xC2, 0x02, 0x01, 0x01, 0xC0, 0x01, 0x0A });
                    var cc = ReceiveTpkt();
                    if (cc.Length < 2 || cc[1] != 0xD0)
                    {
                        throw new Exception("COTP连接被拒绝");
                    }

                    // setup communication: 1 job each way, PDU 960 asked
                    Exchange(new byte[] { 0xF0, 0x00, 0x00, 0x01, 0x00, 0x01, 0x03, 0xC0 }, Array.Empty<byte>());
                    return true;
                }
                catch (Exception)
                {
                    Close();
                    return false;
                }
            }
        }

        public override void Disconnect()
        {
            lock (sync)
            {
                Close();
            }
        }

        /// <summary>
        /// Reads length whole bytes from the byte offset of the address, ignoring any bit part. The
        /// reply data starts with a 4-byte item header, so DB1.10 with length 4 asks for bit
        /// address 80 and returns data[4..8].
        /// </summary>
        public override byte[] Read(string address, int length)
        {
            ParseAddress(address, out int db, out int start, out _);
            lock (sync)
            {
                CheckConnected();
                var data = ReadItem(TsByte, length, db, start * 8);
                if (data.Length < 4 + length)
                {
                    throw new Exception("PLC返回数据长度错误");
                }
                return data[4..(4 + length)];
            }
        }

        public override bool ReadBit(string address)
        {
            ParseAddress(address, out int db, out int start, out int bit);
            lock (sync)
            {
                CheckConnected();
                // The any-pointer address counts bits, so DB5.3.2 becomes 3*8+2 = 26 with a count
                // of one bit.
                var data = ReadItem(TsBit, 1, db, start * 8 + bit);
                if (data.Length < 5)
                {
                    throw new Exception("PLC返回数据长度错误");
                }
                return data[4] != 0;
            }
        }

        public override void Write(string address, byte[] data)
        {
            ParseAddress(address, out int db, out int start, out _);
            lock (sync)
            {
                CheckConnected();
                // Data item is a 4-byte header and then the bytes: byte 0 stays zero, byte 1 is
                // 0x04, and bytes 2-3 hold the length in bits, big-endian, so 2 bytes give 00 04
                // 00 10.
                var item = new byte[4 + data.Length];
                item[1] = 0x04;
                item[2] = (byte)(data.Length * 8 >> 8);
                item[3] = (byte)(data.Length * 8);
                Array.Copy(data, 0, item, 4, data.Length);
                WriteItem(TsByte, data.Length, db, start * 8, item);
            }
        }

        public override void WriteBit(string address, bool value)
        {
            ParseAddress(address, out int db, out int start, out int bit);
            lock (sync)
            {
                CheckConnected();
                // For a single bit the item header carries length 1, followed by one value byte of
                // 1 or 0.
                WriteItem(TsBit, 1, db, start * 8 + bit, new byte[] { 0x00, 0x03, 0x00, 0x01, (byte)(value ? 1 : 0) });
            }
        }

        /// <summary>
        /// Builds a 14-byte parameter: a function byte, an item count of 1, then the 12-byte
        /// any-pointer at offset 2. The returned data still starts with its item header, and a
        /// first byte other than 0xFF throws with that byte shown in hex.
        /// </summary>
        private byte[] ReadItem(byte transportSize, int count, int db, int bitAddress)
        {
            var param = new byte[14];
            param[0] = 0x04;
            param[1] = 0x01;
            WriteAnyPointer(param, 2, transportSize, count, db, bitAddress);
            var (_, data) = Exchange(param, Array.Empty<byte>());
            if (data.Length < 1 || data[0] != 0xFF)
            {
                throw new Exception($"PLC读取失败,返回码:{(data.Length > 0 ? data[0] : 0):X2}");
            }
            return data;
        }

        /// <summary>
        /// Same parameter layout as ReadItem with function byte 0x05; the first byte of the reply
        /// data must be 0xFF or the write throws.
        /// </summary>
        private void WriteItem(byte transportSize, int count, int db, int bitAddress, byte[] item)
        {
            var param = new byte[14];
            param[0] = 0x05;
            param[1] = 0x01;
            WriteAnyPointer(param, 2, transportSize, count, db, bitAddress);
            var (_, data) = Exchange(param, item);
            if (data.Length < 1 || data[0] != 0xFF)
            {
                throw new Exception($"PLC写入失败,返回码:{(data.Length > 0 ? data[0] : 0):X2}");
            }
        }

        /// <summary>
        /// Fills 12 bytes: three fixed bytes, the transport size, a big-endian 16-bit count, a
        /// 16-bit DB number, the area, then a 24-bit bit address; bit address 80 is written as 00
        /// 00 50.
        /// </summary>
        private static void WriteAnyPointer(byte[] buf, int offset, byte transportSize, int count, int db, int bitAddress)
        {
            buf[offset] = 0x12;
            buf[offset + 1] = 0x0A;
            buf[offset + 2] = 0x10;
            buf[offset + 3] = transportSize;
            buf[offset + 4] = (byte)(count >> 8);
            buf[offset + 5] = (byte)count;
            buf[offset + 6] = (byte)(db >> 8);
            buf[offset + 7] = (byte)db;
            buf[offset + 8] = AreaDb;
            buf[offset + 9] = (byte)(bitAddress >> 16);
            buf[offset + 10] = (byte)(bitAddress >> 8);
            buf[offset + 11] = (byte)bitAddress;
        }

        // sends one S7 job and returns the parameter and data parts of its ack data
        private (byte[] param, byte[] data) Exchange(byte[] param, byte[] data)
        {
            ushort reference = ++pduRef;
            byte[] reply;
            int errorClass, errorCode, paramLength, dataLength;
            try
            {
                // Request layout: a 3-byte COTP data header, a 10-byte job header (reference at
                // 7-8, parameter length at 9-10, data length at 11-12, bytes 5-6 left zero), then
                // parameter and data.
                var request = new byte[3 + 10 + param.Length + data.Length];
                request[0] = 0x02;
                request[1] = 0xF0;
                request[2] = 0x80;
                request[3] = 0x32;
                request[4] = 0x01;
                request[7] = (byte)(reference >> 8);
                request[8] = (byte)reference;
                request[9] = (byte)(param.Length >> 8);
                request[10] = (byte)param.Length;
                request[11] = (byte)(data.Length >> 8);
                request[12] = (byte)data.Length;
                Array.Copy(param, 0, request, 13, param.Length);
                Array.Copy(data, 0, request, 13 + param.Length, data.Length);
                SendTpkt(request);

                reply = ReceiveTpkt();
                // The reply must carry the COTP data byte, protocol byte 0x32, message type 0x02
                // or 0x03 and the same reference. Error class and code at 13-14 make its header 12
                // bytes long, so the parameter starts at offset 15.
                if (reply.Length < 15 || reply[1] != 0xF0 || reply[3] != 0x32 || (reply[4] != 0x02 && reply[4] != 0x03)
                    || (reply[7] << 8 | reply[8]) != reference)
                {
                    throw new Exception("PLC应答格式错误");
                }
                paramLength = reply[9] << 8 | reply[10];
                dataLength = reply[11] << 8 | reply[12];
                errorClass = reply[13];
                errorCode = reply[14];
                if (reply.Length < 15 + paramLength + dataLength)
                {
                    throw new Exception("PLC应答长度错误");
                }
            }
            catch (Exception)
            {
                // Failures in sending, receiving or framing close the connection, because a partly
                // read reply would leave the stream out of step; errors the PLC reports below
                // leave the connection open.
                Close();
                throw;
            }
            if (errorClass != 0 || errorCode != 0)
            {
                throw new Exception($"PLC返回错误:{errorClass:X2}{errorCode:X2}");
            }
            // The reply's first parameter byte must echo the request's function byte, so a read
            // ack cannot pass as a write ack.
            if (paramLength < 2 || reply[15] != param[0])
            {
                throw new Exception("PLC应答功能码错误");
            }
            // With paramLength 2 and dataLength 6 this returns reply[15..17] and reply[17..23].
            return (reply[15..(15 + paramLength)], reply[(15 + paramLength)..(15 + paramLength + dataLength)]);
        }

        /// <summary>
        /// TPKT frame: byte 0x03, a zero byte, then the total length including these 4 header
        /// bytes, big-endian.
        /// </summary>
        private void SendTpkt(byte[] payload)
        {
            int length = payload.Length + 4;
            var packet = new byte[length];
            packet[0] = 0x03;
            packet[2] = (byte)(length >> 8);
            packet[3] = (byte)length;
            Array.Copy(payload, 0, packet, 4, payload.Length);
            stream.Write(packet, 0, length);
        }

        /// <summary>
        /// Reads exactly one frame, header first and then length-4 payload bytes. Lengths under 7
        /// are rejected, which guarantees at least 3 payload bytes, and ReadExactly throws if the
        /// stream ends early or the receive timeout elapses.
        /// </summary>
        private byte[] ReceiveTpkt()
        {
            var header = new byte[4];
            stream.ReadExactly(header, 0, 4);
            int length = header[2] << 8 | header[3];
            if (header[0] != 0x03 || length < 7)
            {
                throw new Exception("TPKT报文错误");
            }
            var payload = new byte[length - 4];
            stream.ReadExactly(payload, 0, payload.Length);
            return payload;
        }

        private void CheckConnected()
        {
            if (stream == null)
            {
                throw new Exception("PLC未连接");
            }
        }

        /// <summary>
        /// Every caller holds the lock; nulling the stream is what IsConnected and CheckConnected
        /// test.
        /// </summary>
        private void Close()
        {
            stream?.Dispose();
            client?.Dispose();
            stream = null;
            client = null;
        }

        /// <summary>
        /// Accepts "DB&lt;n&gt;.&lt;byte&gt;" or "DB&lt;n&gt;.&lt;byte&gt;.&lt;bit&gt;", with the
        /// prefix matched case-insensitively and surrounding whitespace trimmed. DB 1-65535, byte
        /// 0-65535 and bit 0-7 are allowed, and anything else, null included, throws; "db12.4.7"
        /// gives db 12, start 4, bit 7.
        /// </summary>
        private static void ParseAddress(string address, out int db, out int start, out int bit)
        {
            var parts = (address ?? "").Trim().Split('.');
            bit = 0;
            start = 0;
            db = 0;
            if (parts.Length < 2 || parts.Length > 3
                || !parts[0].StartsWith("DB", StringComparison.OrdinalIgnoreCase)
                || !int.TryParse(parts[0].AsSpan(2), out db) || db < 1 || db > 65535
                || !int.TryParse(parts[1], out start) || start < 0 || start > 0xFFFF
                || (parts.Length == 3 && (!int.TryParse(parts[2], out bit) || bit < 0 || bit > 7)))
            {
                throw new Exception($"地址格式错误:{address}");
            }
        }
    }
}
