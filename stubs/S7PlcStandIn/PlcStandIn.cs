// This is a stand-in for a Siemens S7 PLC, used to run the WCS without hardware.
// It answers only the S7 subset that DORDEBEXWCS_Communicator uses.
using System.Net;
using System.Net.Sockets;

namespace S7PlcStandIn
{
    public class PlcStandIn
    {
        private const int MaxDbSize = 65536;
        private const int MaxPdu = 480;

        private readonly object memoryLock = new object();
        private readonly Dictionary<int, byte[]> blocks = new Dictionary<int, byte[]>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        public event Action<string> Written;

        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var running = listener;
            Task.Run(() => AcceptLoop(running));
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
            lock (clients)
            {
                foreach (var client in clients)
                {
                    client.Dispose();
                }
                clients.Clear();
            }
        }

        public void Set(string line)
        {
            var parts = (line ?? "").Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
            {
                throw new FormatException($"expected '<address> <value>': {line}");
            }
            ParseAddress(parts[0], out int db, out int start, out int bit);
            if (bit >= 0)
            {
                if (parts[1] != "0" && parts[1] != "1")
                {
                    throw new FormatException($"bit value must be 0 or 1: {line}");
                }
                WriteBitMemory(db, start, bit, parts[1] == "1");
                return;
            }
            var bytes = Convert.FromHexString(parts[1].Replace(" ", ""));
            if (bytes.Length == 0 || start + bytes.Length > MaxDbSize)
            {
                throw new FormatException($"bad hex value or out of range: {line}");
            }
            WriteMemory(db, start, bytes);
        }

        public byte[] Get(int db, int start, int length)
        {
            lock (memoryLock)
            {
                var result = new byte[length];
                Array.Copy(Block(db, start + length), start, result, 0, length);
                return result;
            }
        }

        private async Task AcceptLoop(TcpListener running)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await running.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients)
                {
                    clients.Add(client);
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                int pdu = MaxPdu;
                var header = new byte[4];
                while (true)
                {
                    stream.ReadExactly(header, 0, 4);
                    int length = header[2] << 8 | header[3];
                    if (header[0] != 0x03 || length < 7)
                    {
                        break;
                    }
                    var payload = new byte[length - 4];
                    stream.ReadExactly(payload, 0, payload.Length);
                    var reply = Handle(payload, ref pdu);
                    if (reply != null)
                    {
                        var packet = new byte[reply.Length + 4];
                        packet[0] = 0x03;
                        packet[2] = (byte)(packet.Length >> 8);
                        packet[3] = (byte)packet.Length;
                        reply.CopyTo(packet, 4);
                        stream.Write(packet, 0, packet.Length);
                    }
                }
            }
            catch (Exception)
            {
                // client went away or sent garbage: drop it quietly
            }
            finally
            {
                client.Dispose();
                lock (clients)
                {
                    clients.Remove(client);
                }
            }
        }

        // payload is the COTP part of a TPKT packet; returns the COTP reply or null for none
        private byte[] Handle(byte[] payload, ref int pdu)
        {
            if (payload[1] == 0xE0)
            {
                // connection request -> connection confirm, our source reference 0x0001
                var cc = (byte[])payload.Clone();
                cc[1] = 0xD0;
                cc[2] = payload[4];
                cc[3] = payload[5];
                cc[4] = 0x00;
                cc[5] = 0x01;
                return cc;
            }
            if (payload[1] != 0xF0)
            {
                return null;
            }
            var s7 = payload[(payload[0] + 1)..];
            var reply = HandleS7(s7, ref pdu);
            var dt = new byte[3 + reply.Length];
            dt[0] = 0x02;
            dt[1] = 0xF0;
            dt[2] = 0x80;
            reply.CopyTo(dt, 3);
            return dt;
        }

        private byte[] HandleS7(byte[] s7, ref int pdu)
        {
            if (s7.Length < 10 || s7[0] != 0x32)
            {
                return Reply(0, 0, 0x81, 0x04, null, null);
            }
            int reference = s7[4] << 8 | s7[5];
            int paramLength = s7[6] << 8 | s7[7];
            int dataLength = s7[8] << 8 | s7[9];
            if (s7[1] != 0x01 || paramLength < 1 || s7.Length < 10 + paramLength + dataLength)
            {
                return Reply(0x02, reference, 0x81, 0x04, null, null);
            }
            var param = s7[10..(10 + paramLength)];
            var data = s7[(10 + paramLength)..(10 + paramLength + dataLength)];
            try
            {
                switch (param[0])
                {
                    case 0xF0:
                        pdu = Math.Max(240, Math.Min(MaxPdu, param[6] << 8 | param[7]));
                        var setup = (byte[])param.Clone();
                        setup[6] = (byte)(pdu >> 8);
                        setup[7] = (byte)pdu;
                        return Reply(0x03, reference, 0, 0, setup, null);
                    case 0x04:
                        var read = Reply(0x03, reference, 0, 0, new byte[] { 0x04, param[1] }, ReadVar(param));
                        return read.Length > pdu ? Reply(0x02, reference, 0x85, 0x00, null, null) : read;
                    case 0x05:
                        if (s7.Length > pdu)
                        {
                            return Reply(0x02, reference, 0x85, 0x00, null, null);
                        }
                        return Reply(0x03, reference, 0, 0, new byte[] { 0x05, param[1] }, WriteVar(param, data));
                    default:
                        return Reply(0x02, reference, 0x81, 0x04, null, null);
                }
            }
            catch (Exception)
            {
                // malformed request
                return Reply(0x02, reference, 0x85, 0x00, null, null);
            }
        }

        private static byte[] Reply(byte rosctr, int reference, byte errorClass, byte errorCode, byte[] param, byte[] data)
        {
            param ??= Array.Empty<byte>();
            data ??= Array.Empty<byte>();
            var reply = new byte[12 + param.Length + data.Length];
            reply[0] = 0x32;
            reply[1] = rosctr;
            reply[4] = (byte)(reference >> 8);
            reply[5] = (byte)reference;
            reply[6] = (byte)(param.Length >> 8);
            reply[7] = (byte)param.Length;
            reply[8] = (byte)(data.Length >> 8);
            reply[9] = (byte)data.Length;
            reply[10] = errorClass;
            reply[11] = errorCode;
            param.CopyTo(reply, 12);
            data.CopyTo(reply, 12 + param.Length);
            return reply;
        }

        private byte[] ReadVar(byte[] param)
        {
            int count = param[1];
            var output = new List<byte>();
            for (int i = 0, offset = 2; i < count; i++, offset += 12)
            {
                byte code = CheckItem(param, offset, out byte size, out int amount, out int db, out int bitAddress);
                if (code == 0xFF && size == 0x01 && amount == 1)
                {
                    bool value = (Get(db, bitAddress >> 3, 1)[0] >> (bitAddress & 7) & 1) == 1;
                    output.AddRange(new byte[] { 0xFF, 0x03, 0x00, 0x01, (byte)(value ? 1 : 0) });
                }
                else if (code == 0xFF && size == 0x02)
                {
                    output.AddRange(new byte[] { 0xFF, 0x04, (byte)(amount * 8 >> 8), (byte)(amount * 8) });
                    output.AddRange(Get(db, bitAddress >> 3, amount));
                }
                else
                {
                    output.AddRange(new byte[] { code == 0xFF ? (byte)0x06 : code, 0x00, 0x00, 0x00 });
                }
                if (output.Count % 2 == 1 && i < count - 1)
                {
                    output.Add(0x00);
                }
            }
            return output.ToArray();
        }

        private byte[] WriteVar(byte[] param, byte[] data)
        {
            int count = param[1];
            var codes = new byte[count];
            for (int i = 0, offset = 2, at = 0; i < count; i++, offset += 12)
            {
                byte code = CheckItem(param, offset, out byte size, out int amount, out int db, out int bitAddress);
                byte dataSize = data[at + 1];
                int length = data[at + 2] << 8 | data[at + 3];
                int bytes = dataSize == 0x03 || dataSize == 0x04 || dataSize == 0x05 ? (length + 7) / 8 : length;
                var value = data[(at + 4)..(at + 4 + bytes)];
                at += 4 + bytes + (bytes % 2 == 1 && i < count - 1 ? 1 : 0);

                if (code == 0xFF && size == 0x01 && amount == 1 && dataSize == 0x03 && length == 1)
                {
                    WriteBitMemory(db, bitAddress >> 3, bitAddress & 7, (value[0] & 1) == 1);
                    Written?.Invoke($"DB{db}.{bitAddress >> 3}.{bitAddress & 7} <- {value[0] & 1}");
                }
                else if (code == 0xFF && size == 0x02 && bytes == amount && (dataSize == 0x04 || dataSize == 0x09))
                {
                    WriteMemory(db, bitAddress >> 3, value);
                    Written?.Invoke($"DB{db}.{bitAddress >> 3} <- {string.Join(" ", value.Select(b => b.ToString("X2")))}");
                }
                else
                {
                    code = code == 0xFF ? (byte)0x07 : code;
                }
                codes[i] = code;
            }
            return codes;
        }

        // checks one S7ANY item: 0xFF when usable, else the S7 data item error code
        private static byte CheckItem(byte[] param, int offset, out byte size, out int amount, out int db, out int bitAddress)
        {
            size = param[offset + 3];
            amount = param[offset + 4] << 8 | param[offset + 5];
            db = param[offset + 6] << 8 | param[offset + 7];
            bitAddress = param[offset + 9] << 16 | param[offset + 10] << 8 | param[offset + 11];
            if (param[offset] != 0x12 || param[offset + 2] != 0x10 || param[offset + 8] != 0x84)
            {
                return 0x0A;
            }
            if (size != 0x01 && size != 0x02)
            {
                return 0x06;
            }
            if ((size == 0x02 && (bitAddress & 7) != 0) || (bitAddress >> 3) + amount > MaxDbSize || amount < 1)
            {
                return 0x05;
            }
            return 0xFF;
        }

        private void WriteMemory(int db, int start, byte[] value)
        {
            lock (memoryLock)
            {
                value.CopyTo(Block(db, start + value.Length), start);
            }
        }

        private void WriteBitMemory(int db, int start, int bit, bool value)
        {
            lock (memoryLock)
            {
                var block = Block(db, start + 1);
                block[start] = (byte)(value ? block[start] | 1 << bit : block[start] & ~(1 << bit));
            }
        }

        // the data block, grown to at least `size` bytes; call under memoryLock
        private byte[] Block(int db, int size)
        {
            blocks.TryGetValue(db, out var block);
            if (block == null || block.Length < size)
            {
                var grown = new byte[(size + 1023) / 1024 * 1024];
                block?.CopyTo(grown, 0);
                blocks[db] = block = grown;
            }
            return block;
        }

        private static void ParseAddress(string text, out int db, out int start, out int bit)
        {
            var parts = text.Split('.');
            bit = -1;
            start = 0;
            db = 0;
            if (parts.Length < 2 || parts.Length > 3
                || !parts[0].StartsWith("DB", StringComparison.OrdinalIgnoreCase)
                || !int.TryParse(parts[0].AsSpan(2), out db) || db < 1 || db > 65535
                || !int.TryParse(parts[1], out start) || start < 0 || start >= MaxDbSize
                || (parts.Length == 3 && (!int.TryParse(parts[2], out bit) || bit < 0 || bit > 7)))
            {
                throw new FormatException($"bad address: {text}");
            }
        }
    }
}
