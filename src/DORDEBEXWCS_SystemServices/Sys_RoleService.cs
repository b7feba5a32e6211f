/*
 * Role tree and permission handling. Permission trees come from Sys_MenuService.GetMenuActions,
 * mapped to UserPermissionDTO. SavePermission turns the same shape back into Sys_RoleAuth rows, so
 * a tree that is read and posted back unchanged stores the same grants.
 */
using Microsoft.EntityFrameworkCore;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_DTO.System;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model.Models;

namespace DORDEBEXWCS_SystemServices
{
    public class Sys_RoleService : ServiceBase<Sys_Role>, ISys_RoleService
    {
        private readonly Sys_MenuService _menuService;
        public Sys_RoleService(WCSDbContext db, Sys_MenuService menuService) : base(db)
        {
            _menuService = menuService;
        }

        /// <summary>
        /// Loads all roles once and walks the tree breadth-first in memory. The result list grows
        /// while the loop runs, so each newly added child is visited in turn. Example: roles 1, 2
        /// (parent 1) and 3 (parent 2) with roleId 1 give 1, 2, 3.
        /// </summary>
        public List<RoleNodes> GetAllChildren(int roleId)
        {
            List<Sys_Role> roles = Set.AsNoTracking().ToList();
            List<RoleNodes> result = roles.Where(x => x.RoleId == roleId).Select(x => new RoleNodes { Id = x.RoleId, ParentId = x.ParentId, RoleName = x.RoleName }).ToList();
            for (int i = 0; i < result.Count; i++)
            {
                // The roleId check keeps the starting role from being added again.
                result.AddRange(roles.Where(x => x.ParentId == result[i].Id && x.RoleId != roleId)
                    .Select(x => new RoleNodes { Id = x.RoleId, ParentId = x.ParentId, RoleName = x.RoleName }));
            }
            return result;
        }

        private WebResponseContent TreePermission(int roleId)
        {
            return WebResponseContent.Instance.OK(data: _menuService.GetMenuActions(roleId).Select(x => new UserPermissionDTO
            {
                Id = x.Menu.MenuId,
                Pid = x.Menu.ParentId,
                Text = x.Menu.MenuName,
                Actions = x.Actions
            }).ToList());
        }

        /// <summary>
        /// Uses the signed-in user's role.
        /// </summary>
        public WebResponseContent GetCurrentTreePermission() => TreePermission(App.User.RoleId);

        public WebResponseContent GetUserTreePermission(int roleId) => TreePermission(roleId);

        public WebResponseContent SavePermission(List<UserPermissionDTO> userPermissions, int roleId)
        {
            // Deletes every existing grant of the role before adding the posted ones. A menu left
            // out of the list therefore loses access, and an empty list leaves the role with no
            // grants.
            Db.Set<Sys_RoleAuth>().RemoveRange(Db.Set<Sys_RoleAuth>().Where(x => x.RoleId == roleId));
            // One row per posted menu. Actions add and edit become "add,edit", the form that
            // GetMenuActions splits again.
            Db.Set<Sys_RoleAuth>().AddRange(userPermissions.Select(x => new Sys_RoleAuth
            {
                RoleId = roleId,
                MenuId = x.Id,
                AuthValue = string.Join(",", x.Actions.Select(a => a.Value))
            }));
            // Removal and insertion reach the database in this single SaveChanges.
            Db.SaveChanges();
            return WebResponseContent.Instance.OK("保存成功");
        }
    }
}
