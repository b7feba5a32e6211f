/*
 * Creates tenants; a Separate tenant also gets its own SQLite database file beside the main one.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_Core.Enums;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model.Models;

namespace DORDEBEXWCS_SystemServices
{
    public class Sys_TenantService : ServiceBase<Sys_Tenant>, ISys_TenantService
    {
        public Sys_TenantService(WCSDbContext db) : base(db)
        {
        }

        public WebResponseContent InitTenantInfo(string tenantName, int tenantType)
        {
            if (string.IsNullOrWhiteSpace(tenantName))
            {
                return WebResponseContent.Instance.Error("租户名称不能为空");
            }
            // A duplicate name is rejected before anything is written.
            if (Set.Any(x => x.TenantName == tenantName))
            {
                return WebResponseContent.Instance.Error("租户名称已存在");
            }
            Sys_Tenant tenant = new Sys_Tenant { TenantName = tenantName, TenantType = tenantType };
            Set.Add(tenant);
            // The row is saved before the file step so that the generated TenantId is available
            // for the file name.
            Db.SaveChanges();
            if (tenantType == (int)TenantTypeEnum.Separate)
            {
                // Takes the main database path from the current connection string; a relative Data
                // Source is resolved against the current directory.
                string mainFile = Path.GetFullPath(new SqliteConnectionStringBuilder(Db.Database.GetConnectionString()).DataSource);
                // For main file wcs.db and TenantId 4, this gives wcs_Tenant4.db in the same
                // folder.
                string tenantFile = Path.Combine(Path.GetDirectoryName(mainFile), $"{Path.GetFileNameWithoutExtension(mainFile)}_Tenant{tenant.TenantId}.db");
                using WCSDbContext tenantDb = new WCSDbContext(new DbContextOptionsBuilder<WCSDbContext>().UseSqlite($"Data Source={tenantFile}").Options);
                // Creates the file with the full schema if it is missing; an existing database is
                // left as it is.
                tenantDb.Database.EnsureCreated();
            }
            return WebResponseContent.Instance.OK("租户初始化成功", tenant);
        }
    }
}
