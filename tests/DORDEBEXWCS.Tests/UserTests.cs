/*
 * Tests login and the user API on a fresh WcsApp: issuing and refusing tokens, hiding the stored
 * password, changing the password, the captcha image, reading the JWT and replacing the token. It
 * then tests generic CRUD through PlatformStation together with its call logging, and the Swagger
 * pages. Each WcsApp opens a new database, so a changed password does not carry over into other
 * tests.
 */
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DORDEBEXWCS.Tests
{
    public class UserTests
    {
        [Fact]
        public async Task Login_GivesToken_AndRefusesWrongOrEmptyCredentials()
        {
            using WcsApp app = new WcsApp();
            // The seeded admin logs in with the default password of WcsApp.Login.
            Assert.NotEmpty(await app.Login());
            Assert.False((bool)(await app.Post("api/User/login", new { userName = "admin", password = "bad" }, ""))["status"]);
            // An empty user name is refused even with the right password.
            Assert.False((bool)(await app.Post("api/User/login", new { userName = "", password = "123456" }, ""))["status"]);
        }

        [Fact]
        public async Task CurrentUser_NeedsToken_AndHidesPassword()
        {
            using WcsApp app = new WcsApp();
            var user = (await app.Post("api/User/getCurrentUserInfo"))["data"];
            Assert.Equal("admin", (string)user["userName"]);
            // The password column comes back null in the current user's data.
            Assert.Null((string)user["userPwd"]);
            Assert.Equal(HttpStatusCode.Unauthorized, (await app.Send("api/User/getCurrentUserInfo", null, "")).StatusCode);
        }

        [Fact]
        public async Task ModifyPwd_NeedsOldPassword_ThenOnlyTheNewOneLogsIn()
        {
            using WcsApp app = new WcsApp();
            Assert.False((bool)(await app.Post("api/User/modifyPwd?oldPwd=bad&newPwd=654321"))["status"]);
            // An empty new password is refused even with the correct old one.
            Assert.False((bool)(await app.Post("api/User/modifyPwd?oldPwd=123456&newPwd="))["status"]);
            Assert.True((bool)(await app.Post("api/User/modifyPwd?oldPwd=123456&newPwd=654321"))["status"]);
            Assert.NotNull(await app.Login("admin", "654321"));
            // After the change, the old password no longer logs in and Login returns null.
            Assert.Null(await app.Login("admin", "123456"));
        }

        [Fact]
        public async Task VerificationCode_IsPngImage()
        {
            using WcsApp app = new WcsApp();
            var code = await app.Get("api/User/getVierificationCode");
            // A PNG file starts with one byte followed by the letters PNG, so bytes 1 to 3 of the
            // decoded image must spell it. data holds a GUID.
            Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)code["imgBase64"]), 1, 3));
            Assert.True(Guid.TryParse((string)code["data"], out _));
        }

        [Fact]
        public async Task SerializeJwt_ReadsClaims_AndRefusesBadToken()
        {
            using WcsApp app = new WcsApp();
            string claims = (string)(await app.Get("api/User/SerializeJwt?code=" + await app.Login()))["data"];
            // The claims come back as a JSON string that contains the user name.
            Assert.Contains("\"UserName\":\"admin\"", claims);
            Assert.False((bool)(await app.Get("api/User/SerializeJwt?code=abc"))["status"]);
        }

        [Fact]
        public async Task ReplaceToken_GivesAcceptedToken()
        {
            using WcsApp app = new WcsApp();
            // The replacement token is sent explicitly to show that it is accepted on its own.
            string token = (string)(await app.Post("api/User/replaceToken"))["data"];
            Assert.True((bool)(await app.Post("api/User/getCurrentUserInfo", null, token))["status"]);
        }

        [Fact]
        public async Task GenericCrud_AddPageUpdateDelete_AndApiCallsAreLogged()
        {
            using WcsApp app = new WcsApp();
            await app.Post("api/PlatformStation/AddData", new { stationCode = "1001", stationName = "入库站台" });
            // The second station supplies creater admin, and the first leaves it empty.
            await app.Post("api/PlatformStation/AddData", new { stationCode = "1002", stationName = "出库站台", creater = "admin" });
            var page = await app.Post("api/PlatformStation/GetPageData", new { page = 1, rows = 10, wheres = new { stationCode = "1002" } });
            Assert.Equal(1, (int)page["total"]);
            var station = page["rows"][0];
            // creater and createDate are dropped from the JSON. UpdateData excludes both columns,
            // so creater stays admin.
            station["stationName"] = "改名";
            ((JObject)station).Remove("creater");
            ((JObject)station).Remove("createDate");
            Assert.True((bool)(await app.Post("api/PlatformStation/UpdateData", station))["status"]);
            JToken updated = (await app.Post("api/PlatformStation/GetPageData", new { wheres = new { id = station["id"] } }))["rows"][0];
            Assert.Equal("改名", (string)updated["stationName"]);
            Assert.Equal("admin", (string)updated["creater"]);
            // DelData takes an array of keys.
            Assert.True((bool)(await app.Post("api/PlatformStation/DelData", new[] { station["id"] }))["status"]);
            Assert.Equal(1, (int)(await app.Post("api/PlatformStation/GetPageData", new { }))["total"]);
            // Other tables go through the same generic page endpoint.
            Assert.Equal(2, (int)(await app.Post("api/Sys_DictionaryList/GetPageData", new { wheres = new { dicId = 1 } }))["total"]);
            await app.Post("api/Sys_RoleAuth/AddData", new { roleId = 2, menuId = 2, authValue = "Search" });
            Assert.Equal(1, (int)(await app.Post("api/Sys_RoleAuth/GetPageData", new { }))["total"]);
            Assert.Equal(0, (int)(await app.Post("api/Task_Hty/GetPageData", new { }))["total"]);
            // Each API call is logged with its URL, its parameters and the user.
            var logs = await app.Post("api/dt_log/GetPageData", new { wheres = new { url = "/api/PlatformStation/AddData" } });
            Assert.Equal(2, (int)logs["total"]);
            // Pages sort by key in descending order, so rows[1] is the earlier call, the one that
            // added station 1001.
            Assert.Contains("1001", (string)logs["rows"][1]["requestParam"]);
            Assert.Equal("admin", (string)logs["rows"][1]["userName"]);
        }

        [Fact]
        public async Task Swagger_ShowsTheApi()
        {
            using WcsApp app = new WcsApp();
            HttpClient client = app.CreateClient();
            // The Swagger pages are fetched without a token.
            Assert.Contains("DORDEBEXWCS", await client.GetStringAsync("/swagger/index.html"));
            Assert.Contains("/api/Task/ReceiveTask", await client.GetStringAsync("/swagger/v1/swagger.json"));
        }
    }
}
