/*
 * Reads and edits menus, and works out which menus and actions a role may use. GetMenuActions is
 * the shared core. Sys_RoleService also calls it to build permission trees, and
 * GetCurrentMenuActionList applies it to the signed-in user's role taken from App.User.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_DTO.System;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model.Models;

namespace DORDEBEXWCS_SystemServices
{
    public class Sys_MenuService : ServiceBase<Sys_Menu>, ISys_MenuService
    {
        private readonly IMapper _mapper;
        public Sys_MenuService(WCSDbContext db, IMapper mapper) : base(db)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Role 1 bypasses the grant table and gets every enabled menu with all its actions. Other
        /// roles get only menus that have a Sys_RoleAuth row, and from each menu only the actions
        /// whose Value appears in that row's comma list. For example, Auth listing add, edit and
        /// del with AuthValue "add,edit" keeps add and edit.
        /// </summary>
        public List<(Sys_Menu Menu, List<ActionDTO> Actions)> GetMenuActions(int roleId)
        {
            bool isSuperAdmin = roleId == 1;
            Dictionary<int, string[]> auths = Db.Set<Sys_RoleAuth>().AsNoTracking().Where(x => x.RoleId == roleId)
                .ToDictionary(x => x.MenuId, x => (x.AuthValue ?? "").Split(','));
            // Enabled menus are loaded in OrderNo order first; the grant filter and JSON parsing
            // then run in memory after ToList. A null Auth, or a null parse result, gives an empty
            // action list.
            return Set.AsNoTracking().Where(x => x.Enable == 1).OrderBy(x => x.OrderNo).ToList()
                .Where(x => isSuperAdmin || auths.ContainsKey(x.MenuId))
                .Select(x => (x, (JsonConvert.DeserializeObject<List<ActionDTO>>(x.Auth ?? "") ?? new List<ActionDTO>())
                    .Where(a => isSuperAdmin || auths[x.MenuId].Contains(a.Value)).ToList()))
                .ToList();
        }

        public WebResponseContent GetCurrentMenuActionList()
        {
            // The permission field lists only the granted action values.
            return WebResponseContent.Instance.OK(data: GetMenuActions(App.User.RoleId).Select(x => new
            {
                id = x.Menu.MenuId,
                pid = x.Menu.ParentId,
                name = x.Menu.MenuName,
                url = x.Menu.Url,
                icon = x.Menu.Icon,
                permission = x.Actions.Select(a => a.Value)
            }));
        }

        /// <summary>
        /// Returns every menu, disabled ones included.
        /// </summary>
        public WebResponseContent GetMenu() => WebResponseContent.Instance.OK(data: _mapper.Map<List<MenuDTO>>(Set.AsNoTracking().OrderBy(x => x.OrderNo).ToList()));

        public WebResponseContent GetTreeItem(int menuId)
        {
            Sys_Menu menu = Set.AsNoTracking().FirstOrDefault(x => x.MenuId == menuId);
            return menu == null ? WebResponseContent.Instance.Error("菜单不存在") : WebResponseContent.Instance.OK(data: menu);
        }

        /// <summary>
        /// A MenuId of 0 marks a new menu.
        /// </summary>
        public WebResponseContent Save(Sys_Menu menu) => menu.MenuId == 0 ? AddData(menu) : UpdateData(menu);

        public WebResponseContent DelMenu(int menuId)
        {
            // Checks direct children only.
            if (Set.Any(x => x.ParentId == menuId))
            {
                return WebResponseContent.Instance.Error("当前菜单存在子菜单,不能删除");
            }
            return DeleteData(new object[] { menuId });
        }
    }
}
