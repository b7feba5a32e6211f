// This is a stand-in for a Siemens S7 PLC, used to run the WCS without hardware.
// It answers only the S7 subset that DORDEBEXWCS_Communicator uses: ISO-on-TCP connect, setup communication,
// and read var / write var of one item on a data block (area 0x84), bit or byte addressed.
using System.Net;
using System.Net.Sockets;

namespace S7PlcStandIn
{
    public class PlcStandIn
    {
        private readonly Dictionary<int, byte[]> blocks = new Dictionary<int, byte[]>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        public event Action<string> Written;

        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            TcpListener running = listener;
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await running.AcceptTcpClientAsync();
                    lock (clients) clients.Add(client);
                    _ = Task.Run(() => Serve(client));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients) clients.ForEach(x => x.Dispose());
        }

        public void Set(string line)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2) throw new FormatException($"expected '<address> <value>': {line}");
            ParseAddress(parts[0], out int db, out int start, out int bit);
            if (bit >= 0)
            {
                WriteBit(db, start, bit, parts[1] == "1" ? true : parts[1] == "0" ? false : throw new FormatException($"bit value must be 0 or 1: {line}"));
            }
            else
            {
                WriteBytes(db, start, Convert.FromHexString(parts[1].Replace(" ", "")));
            }
        }

        public byte[] Get(int db, int start, int length)
        {
            lock (blocks) return Block(db, start + length)[start..(start + length)];
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] header = new byte[4];
                while (true)
                {
                    stream.ReadExactly(header);
                    byte[] cotp = new byte[(header[2] << 8 | header[3]) - 4];
                    stream.ReadExactly(cotp);
                    // A connection request is accepted without checking the requested TSAPs, so
                    // any rack and slot connect. A real PLC refuses a mismatched one.
                    byte[] reply = cotp[1] == 0xE0
                        ? [cotp[0], 0xD0, cotp[4], cotp[5], 0x00, 0x01, .. cotp[6..]]
                        : [0x02, 0xF0, 0x80, .. HandleS7(cotp[3..])];
                    stream.Write([0x03, 0x00, (byte)((reply.Length + 4) >> 8), (byte)(reply.Length + 4), .. reply]);
                }
            }
            catch (Exception)
            {
                client.Dispose();
            }
        }

        private byte[] HandleS7(byte[] s7)
        {
            int paramLength = s7[6] << 8 | s7[7];
            byte[] param = s7[10..(10 + paramLength)];
            byte[] data = s7[(10 + paramLength)..];
            byte[] Reply(byte[] replyParam, byte[] replyData, byte errorClass = 0, byte errorCode = 0) =>
                [0x32, errorClass == 0 ? (byte)0x03 : (byte)0x02, 0, 0, s7[4], s7[5], 0, (byte)replyParam.Length, 0, (byte)replyData.Length, errorClass, errorCode, .. replyParam, .. replyData];
            if (param[0] == 0xF0)
            {
                // The setup reply echoes the request but fixes the PDU size field. A real PLC
                // negotiates that size against its own limit.
                return Reply([.. param[..6], 0x01, 0xE0], []);
            }
            // Only single-item read and write requests are served here, while a real PLC also
            // accepts several items in one request.
            if ((param[0] != 0x04 && param[0] != 0x05) || param[1] != 1)
            {
                return Reply([], [], 0x81, 0x04);
            }
            byte size = param[5];
            int amount = param[6] << 8 | param[7];
            int db = param[8] << 8 | param[9];
            int bitAddress = param[11] << 16 | param[12] << 8 | param[13];
            if (param[10] != 0x84 || (size != 0x01 && size != 0x02))
            {
                return Reply(param[..2], param[0] == 0x04 ? [0x0A, 0, 0, 0] : [0x0A]);
            }
            if (param[0] == 0x04)
            {
                return Reply(param[..2], size == 0x01
                    ? [0xFF, 0x03, 0x00, 0x01, (byte)(Get(db, bitAddress >> 3, 1)[0] >> (bitAddress & 7) & 1)]
                    : [0xFF, 0x04, (byte)(amount * 8 >> 8), (byte)(amount * 8), .. Get(db, bitAddress >> 3, amount)]);
            }
            if (size == 0x01)
            {
                WriteBit(db, bitAddress >> 3, bitAddress & 7, (data[4] & 1) == 1);
                Written?.Invoke($"DB{db}.{bitAddress >> 3}.{bitAddress & 7} <- {data[4] & 1}");
            }
            else
            {
                WriteBytes(db, bitAddress >> 3, data[4..(4 + amount)]);
                Written?.Invoke($"DB{db}.{bitAddress >> 3} <- {BitConverter.ToString(data[4..(4 + amount)]).Replace('-', ' ')}");
            }
            return Reply(param[..2], [0xFF]);
        }

        private void WriteBytes(int db, int start, byte[] value)
        {
            lock (blocks) value.CopyTo(Block(db, start + value.Length), start);
        }

        private void WriteBit(int db, int start, int bit, bool value)
        {
            lock (blocks)
            {
                byte[] block = Block(db, start + 1);
                block[start] = (byte)(value ? block[start] | 1 << bit : block[start] & ~(1 << bit));
            }
        }

        /// <summary>
        /// Any DB number and offset is accepted and reads as zeros until written, because blocks
        /// grow on demand. A real PLC has fixed data blocks and rejects addresses outside them.
        /// </summary>
        private byte[] Block(int db, int size)
        {
            if (!blocks.TryGetValue(db, out byte[] block) || block.Length < size)
            {
                byte[] grown = new byte[Math.Max(size, 1024)];
                block?.CopyTo(grown, 0);
                blocks[db] = block = grown;
            }
            return block;
        }

        private static void ParseAddress(string text, out int db, out int start, out int bit)
        {
            string[] parts = text.ToUpperInvariant().Split('.');
            bit = -1;
            if (parts.Length < 2 || parts.Length > 3 || !parts[0].StartsWith("DB") || !int.TryParse(parts[0][2..], out db)
                || !int.TryParse(parts[1], out start) || (parts.Length == 3 && (!int.TryParse(parts[2], out bit) || bit < 0 || bit > 7)))
            {
                throw new FormatException($"bad address: {text}");
            }
        }
    }
}
