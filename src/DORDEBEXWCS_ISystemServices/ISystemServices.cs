/*
 * Service contracts for the system area. Each extends the generic IService over its entity and
 * adds the calls the system pages use, returning WebResponseContent results. Login issues a token
 * that later calls read back through App.User. The menu and role contracts share the permission
 * data kept in Sys_Menu.Auth and Sys_RoleAuth. Three contracts add nothing beyond plain entity
 * access.
 */
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_DTO.System;
using DORDEBEXWCS_Model;
using DORDEBEXWCS_Model.Models;
using DORDEBEXWCS_Model.Models.System;

namespace DORDEBEXWCS_ISystemServices
{
    public interface ISys_UserService : IService<Sys_User>
    {
        WebResponseContent Login(LoginInfo loginInfo);
        WebResponseContent GetCurrentUserInfo();
        WebResponseContent ModifyPwd(string oldPwd, string newPwd);
    }

    public interface ISys_TenantService : IService<Sys_Tenant>
    {
        WebResponseContent InitTenantInfo(string tenantName, int tenantType);
    }

    public interface ISys_MenuService : IService<Sys_Menu>
    {
        WebResponseContent GetCurrentMenuActionList();
        WebResponseContent GetMenu();
        WebResponseContent GetTreeItem(int menuId);
        WebResponseContent Save(Sys_Menu menu);
        WebResponseContent DelMenu(int menuId);
    }

    public interface ISys_RoleService : IService<Sys_Role>
    {
        /// <summary>
        /// Returns the role itself followed by every descendant found through ParentId, in
        /// breadth-first order.
        /// </summary>
        List<RoleNodes> GetAllChildren(int roleId);
        WebResponseContent GetCurrentTreePermission();
        WebResponseContent GetUserTreePermission(int roleId);
        /// <summary>
        /// Replaces the role's stored grants with the posted list rather than merging them.
        /// </summary>
        WebResponseContent SavePermission(List<UserPermissionDTO> userPermissions, int roleId);
    }

    public interface ISys_DictionaryService : IService<Sys_Dictionary>
    {
        /// <summary>
        /// Unknown or disabled dictionary numbers are left out of the result.
        /// </summary>
        List<VueDictionaryDTO> GetVueDictionary(string[] dicNos);
    }

    public interface ISys_LogService : IService<Sys_Log>
    {
        WebResponseContent GetLogList();
        WebResponseContent GetLogData(GetLogParm parm);
    }

    public interface ISys_DictionaryListService : IService<Sys_DictionaryList>
    {
    }

    public interface ISys_RoleAuthService : IService<Sys_RoleAuth>
    {
    }

    public interface IPlatformStationService : IService<PlatformStation>
    {
    }
}
