/*
 * Plain entity services for dictionary items, role grants and platform stations. Each one only
 * hands the shared database context to ServiceBase and inherits its generic operations.
 */
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model.Models;
using DORDEBEXWCS_Model.Models.System;

namespace DORDEBEXWCS_SystemServices
{
    public class Sys_DictionaryListService : ServiceBase<Sys_DictionaryList>, ISys_DictionaryListService
    {
        public Sys_DictionaryListService(WCSDbContext db) : base(db)
        {
        }
    }

    public class Sys_RoleAuthService : ServiceBase<Sys_RoleAuth>, ISys_RoleAuthService
    {
        public Sys_RoleAuthService(WCSDbContext db) : base(db)
        {
        }
    }

    public class PlatformStationService : ServiceBase<PlatformStation>, IPlatformStationService
    {
        public PlatformStationService(WCSDbContext db) : base(db)
        {
        }
    }
}
