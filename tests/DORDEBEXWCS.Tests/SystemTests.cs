/*
 * Covers tenant creation, the menu tree, role permissions, dictionaries and log files through the
 * HTTP API. Each test runs on a fresh WcsApp with its own new database.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace DORDEBEXWCS.Tests
{
    public class SystemTests
    {
        [Fact]
        public async Task InitTenant_SharedOrOwnDatabase_RefusesEmptyOrTakenName()
        {
            using WcsApp app = new WcsApp();
            Assert.True((bool)(await app.Get("api/tenant/initTenantInfo?tenantName=A&tenantType=0"))["status"]);
            // Type 1 gives the tenant its own database file beside DbFile, named with the _Tenant2
            // suffix.
            Assert.True((bool)(await app.Get("api/tenant/initTenantInfo?tenantName=B&tenantType=1"))["status"]);
            Assert.True(File.Exists(app.DbFile.Replace(".db", "_Tenant2.db")));
            // An empty name is refused, and so is a taken name, even with the other tenant type.
            Assert.False((bool)(await app.Get("api/tenant/initTenantInfo?tenantName=&tenantType=0"))["status"]);
            Assert.False((bool)(await app.Get("api/tenant/initTenantInfo?tenantName=A&tenantType=1"))["status"]);
            Assert.Equal(2, (int)(await app.Post("api/tenant/GetPageData", new { }))["total"]);
            // CreateClient bypasses the token handling of WcsApp, so the request carries no
            // Authorization header.
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, (await app.CreateClient().GetAsync("api/tenant/initTenantInfo?tenantName=C&tenantType=0")).StatusCode);
        }

        [Fact]
        public async Task Menus_TreeListItemSaveAndDelete()
        {
            using WcsApp app = new WcsApp();
            JToken tree = (await app.Post("api/Sys_Menu/getTreeMenu"))["data"];
            // The seeded menu tree holds six entries, and menu 2 grants the four CRUD actions.
            Assert.Equal(6, tree.Count());
            Assert.Equal(new[] { "Search", "Add", "Update", "Delete" }, tree.Single(x => (int)x["id"] == 2)["permission"].Select(x => (string)x));
            Assert.Equal(6, (await app.Post("api/Sys_Menu/getMenu"))["data"].Count());
            Assert.Equal("用户管理", (string)(await app.Post("api/Sys_Menu/getTreeItem?menuId=2"))["data"]["menuName"]);
            // menuId 0 creates a menu. The returned data carries its new id, so saving it again
            // after the rename updates that same menu.
            JToken menu = (await app.Post("api/Sys_Menu/save", new { menuId = 0, menuName = "日志", parentId = 1 }))["data"];
            menu["menuName"] = "日志管理";
            await app.Post("api/Sys_Menu/save", menu);
            Assert.Equal("日志管理", (string)(await app.Post($"api/Sys_Menu/getTreeItem?menuId={menu["menuId"]}"))["data"]["menuName"]);
            // Deleting menu 1, the parent of the new menu here, reports failure, while the new
            // childless menu deletes.
            Assert.False((bool)(await app.Post("api/Sys_Menu/delMenu?menuId=1"))["status"]);
            Assert.True((bool)(await app.Post($"api/Sys_Menu/delMenu?menuId={menu["menuId"]}"))["status"]);
        }

        [Fact]
        public async Task SavedPermissions_AreExactlyWhatAUserOfThatRoleGets()
        {
            using WcsApp app = new WcsApp();
            // The admin's child roles are ids 1 and 2, and its current permission tree covers all
            // six menus.
            Assert.Equal(new[] { 1, 2 }, (await app.Post("api/Sys_Role/getUserChildRoles"))["data"].Select(x => (int)x["id"]));
            Assert.Equal(6, (await app.Post("api/Sys_Role/getCurrentTreePermission"))["data"].Count());
            var permissions = new[] { new { id = 2, pid = 1, text = "用户管理", actions = new[] { new { text = "查询", value = "Search" } } } };
            // Role 2 is given only the Search action on menu 2, and reading the role back must
            // give exactly that.
            Assert.True((bool)(await app.Post("api/Sys_Role/savePermission?roleId=2", permissions))["status"]);
            JToken held = (await app.Post("api/Sys_Role/getUserTreePermission?roleId=2"))["data"];
            Assert.Equal("Search", (string)held.Single()["actions"].Single()["value"]);
            await app.Post("api/User/AddData", new { userName = "op", userPwd = "e10adc3949ba59abbe56e057f20f883e", roleId = 2 });
            // op logs in, and its menu tree shows only menu 2 with Search.
            string token = await app.Login("op");
            JToken menu = (await app.Post("api/Sys_Menu/getTreeMenu", null, token))["data"].Single();
            Assert.Equal(2, (int)menu["id"]);
            Assert.Equal("Search", (string)menu["permission"].Single());
            // Without the Update action, saving menu 2 comes back with status false rather than a
            // 401.
            Assert.False((bool)(await app.Post("api/Sys_Menu/save", new { menuId = 2, menuName = "x" }, token))["status"]);
        }

        [Fact]
        public async Task VueDictionary_GivesStoredAndBuiltInDictionaries()
        {
            using WcsApp app = new WcsApp();
            // The request is sent without a token and asks only for enable and taskState.
            JToken dics = await app.Post("api/Sys_Dictionary/GetVueDictionary", new[] { "enable", "taskState" }, "");
            string Labels(string dicNo) => string.Join(",", dics.Single(x => (string)x["dicNo"] == dicNo)["data"].Select(x => (string)x["label"]));
            Assert.Equal("1,0", Labels("enable"));
            // 299 is the exception state that TaskTests sees after UpdateTaskExceptionMessage.
            Assert.Contains("299", Labels("taskState"));
            // jobClassName, deviceType and devicePlcType come back though they were not requested,
            // for ten dictionaries in all.
            Assert.Equal("CommonConveyorLineJob", Labels("jobClassName"));
            Assert.Equal("CommonConveyorLine", Labels("deviceType"));
            Assert.Equal("SiemensS7", Labels("devicePlcType"));
            Assert.Equal(9 + 1, dics.Count());
        }

        [Fact]
        public async Task Logs_ListFiles_ReadOne_RefuseMissing()
        {
            using WcsApp app = new WcsApp();
            // A bad token makes SerializeJwt fail, which leaves an entry in an error log file.
            await app.Get("api/User/SerializeJwt?code=bad");
            JToken files = (await app.Post("api/dt_log/GetLogList"))["data"];
            // Paths are relative to the log folder, and the first one containing "Error" is read
            // back.
            string error = files.Select(x => (string)x).First(x => x.Contains("Error"));
            Assert.Contains("SerializeJwt", (string)(await app.Post("api/dt_log/GetLogData", new { path = error }))["data"]);
            Assert.False((bool)(await app.Post("api/dt_log/GetLogData", new { path = "none.log" }))["status"]);
            // A path that climbs out of the log folder is refused in the same way as a missing
            // file.
            Assert.False((bool)(await app.Post("api/dt_log/GetLogData", new { path = "../DORDEBEXWCS_Core.dll" }))["status"]);
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, (await app.Send("api/dt_log/GetLogList", null, "")).StatusCode);
        }
    }
}
