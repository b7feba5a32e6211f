/*
 * Exercises the device side against a PlcStandIn server: the typed reads and writes of the
 * SiemensS7 client, the Excel protocol import that builds device addresses, and a full run in
 * which the conveyor job writes a task to the PLC after a handshake bit. The Import and Protocol
 * helpers build the upload and its rows. The last test runs two hosts on one database file, so the
 * second host starts with the device already stored.
 */
using MiniExcelLibs;
using Newtonsoft.Json.Linq;
using S7PlcStandIn;
using DORDEBEXWCS_Communicator;
using Xunit;

namespace DORDEBEXWCS.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void SiemensS7_ReadsAndWritesPlcDataBlocks()
        {
            PlcStandIn plc = new PlcStandIn();
            using SiemensS7 s7 = new SiemensS7("127.0.0.1", plc.Start(0));
            Assert.True(s7.Connect());
            s7.Write("DB501.2", "int", 7, 1);
            // An int takes two bytes with the high byte first, so 7 is stored as 00 07.
            Assert.Equal(new byte[] { 0, 7 }, plc.Get(501, 2, 2));
            s7.Write("DB501.4", "dint", -70000, 1);
            // -70000 lies outside the 16-bit range, so it only round-trips through the four-byte
            // dint.
            Assert.Equal(-70000, s7.Read("DB501.4", "dint", 1));
            s7.Write("DB501.8", "string", "P0001", 10);
            Assert.Equal("P0001", s7.Read("DB501.8", "string", 10));
            // Set takes a text address and a value. It sets bit 1 of byte 30, and reading bit 0 of
            // the same byte stays false.
            plc.Set("DB500.30.1 1");
            Assert.True((bool)s7.Read("DB500.30.1", "bool", 1));
            Assert.False((bool)s7.Read("DB500.30.0", "bool", 1));
            // Assert.Throws needs the exact Exception type, so an unsupported data type must throw
            // that base type and not a subclass.
            Assert.Throws<Exception>(() => s7.Read("DB501.0", "real", 1));
            plc.Stop();
            // After Stop, connecting to a closed port reports false rather than throwing.
            Assert.False(new SiemensS7("127.0.0.1", 1).Connect());
        }

        private static async Task<JToken> Import(WcsApp app, object rows)
        {
            MemoryStream stream = new MemoryStream();
            // A null rows argument leaves the workbook empty and names the form field "other"
            // instead of "fileInput", which gives an upload the import must reject.
            if (rows != null) stream.SaveAs(rows);
            MultipartFormDataContent form = new MultipartFormDataContent { { new ByteArrayContent(stream.ToArray()), rows == null ? "other" : "fileInput", "protocols.xlsx" } };
            return JToken.Parse(await (await app.Send("api/DeviceProtocol/GetImportData", form)).Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Each row targets DeviceChildCode 1001 and defaults to the DeviceCommand parameter type.
        /// </summary>
        private static object Protocol(int deviceId, string block, decimal offset, string type, int length, string name, string paramType = "DeviceCommand") => new
        {
            DeviceId = deviceId, DeviceChildCode = "1001", DeviceProDataBlock = block, DeviceProOffset = offset, DeviceProDataType = type,
            DeviceProDataLength = length, DeviceProParamName = name, DeviceProParamType = paramType
        };

        [Fact]
        public async Task DeviceInfos_AndProtocolImports()
        {
            using WcsApp app = new WcsApp();
            int id = (int)(await app.Post("api/DeviceInfo/AddData", new { deviceCode = "CL01", deviceType = "CommonConveyorLine", devicePlcType = "SiemensS7" }))["data"]["id"];
            Assert.True((bool)(await Import(app, new[] { Protocol(id, "DB500", 0.1m, "bool", 1, "HandShake", "ReadDeviceCommand"), Protocol(id, "DB501", 0, "dint", 1, "TaskNum") }))["status"]);
            Assert.False((bool)(await Import(app, null))["status"]);
            JToken device = (await app.Post("api/DeviceInfo/GetDeviceProInfos")).Single();
            // The block and the offset join into the address: DB500 with 0.1 gives DB500.0.1, and
            // DB501 with 0 gives DB501.0.
            Assert.Equal(new[] { "DB500.0.1", "DB501.0" }, device["protocolList"].Select(x => (string)x["address"]));
            // An empty token sends no Authorization header.
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, (await app.Send("api/DeviceProtocol/GetImportData2", null, "")).StatusCode);
            await app.Send("api/DeviceProtocol/GetImportData2", null);
            // The two imported rows plus 17*14 = 238 give 240.
            Assert.Equal(2 + 17 * 14, (int)(await app.Post("api/DeviceProtocol/GetPageData", new { }))["total"]);
            await app.Send("api/DeviceProtocol/GetImportData3", null);
            JToken rows = (await app.Post("api/DeviceProtocol/GetPageData", new { rows = 1000 }))["rows"];
            // Rows = 1000 fetches every row in one page: 240 + 20*19 = 620.
            Assert.Equal(240 + 20 * 19, rows.Count());
            Assert.All(rows, x => Assert.Contains((string)x["deviceProDataType"], new[] { "bool", "int", "dint", "string" }));
            Assert.All(rows.Where(x => (int)x["deviceProDataLength"] == 20), x => Assert.Equal("string", (string)x["deviceProDataType"]));
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, (await app.Send("api/Task/WriteBrplc", null, "")).StatusCode);
            // Here WriteBrplc reports failure. The next test uses a device that has an address, a
            // port and a Nexadd protocol, and there it succeeds.
            Assert.False((bool)(await app.Post("api/Task/WriteBrplc", "7"))["status"]);
        }

        [Fact]
        public async Task ConveyorLineJob_SendsTheStationsNewTask_AndWriteBrplcWritesNexadd()
        {
            PlcStandIn plc = new PlcStandIn();
            int port = plc.Start(0);
            List<string> written = new List<string>();
            // Each line that PlcStandIn reports through Written is collected under a lock on the
            // list.
            plc.Written += x => { lock (written) written.Add(x); };
            string dbFile;
            using (WcsApp setup = new WcsApp())
            {
                dbFile = setup.DbFile;
                int id = (int)(await setup.Post("api/DeviceInfo/AddData", new { deviceCode = "CL01", deviceType = "CommonConveyorLine", devicePlcType = "SiemensS7", deviceIp = "127.0.0.1", devicePort = port, deviceStatus = 1 }))["data"]["id"];
                await Import(setup, new[]
                {
                    Protocol(id, "DB500", 0.1m, "bool", 1, "HandShake", "ReadDeviceCommand"), Protocol(id, "DB501", 0, "dint", 1, "TaskNum"),
                    Protocol(id, "DB501", 4, "string", 10, "TargetAddress"), Protocol(id, "DB501", 14, "string", 10, "Barcode"), Protocol(id, "DB502", 0, "int", 1, "Nexadd")
                });
            }
            using WcsApp app = new WcsApp(dbFile);
            // ReceiveTask is posted with no token and starts task 1005 at state 200.
            await app.Post("api/Task/ReceiveTask", new[] { new { taskNum = 1005, taskType = 200, palletCode = "P01", sourceAddress = "1001", targetAddress = "2001" } }, "");
            plc.Set("DB500.0.1 1");
            // Polls at most 100 times, 100 ms apart, until the job moves the task on after the
            // handshake bit is set.
            for (int i = 0; i < 100 && (int)(await app.Post("api/Task/GetPageData", new { }))["rows"][0]["taskState"] == 200; i++) await Task.Delay(100);
            Assert.Equal(210, (int)(await app.Post("api/Task/GetPageData", new { }))["rows"][0]["taskState"]);
            // TaskNum 1005 as a big-endian dint is 0x000003ED.
            Assert.Equal(new byte[] { 0, 0, 0x03, 0xED }, plc.Get(501, 0, 4));
            // The string characters start right at the protocol offset, so bytes 4 to 7 of DB501
            // hold the target address.
            Assert.Equal("2001", System.Text.Encoding.ASCII.GetString(plc.Get(501, 4, 4)));
            Assert.Equal("P01", System.Text.Encoding.ASCII.GetString(plc.Get(501, 14, 3)));
            Assert.True((bool)(await app.Post("api/Task/WriteBrplc", "7"))["status"]);
            Assert.Equal(new byte[] { 0, 7 }, plc.Get(502, 0, 2));
            // The Written line names the block, the offset and the bytes written.
            Assert.Contains("DB502.0 <- 00 07", written);
            plc.Stop();
        }
    }
}
