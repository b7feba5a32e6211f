/*
 * Entities for users, roles, role grants, menus, tenants, dictionaries and request logs. Roles and
 * menus form trees through ParentId. A role's menu access is stored as one Sys_RoleAuth row per
 * menu, whose AuthValue lists the granted action values; these are checked against the JSON action
 * list in Sys_Menu.Auth.
 */
using System.ComponentModel.DataAnnotations;
using DORDEBEXWCS_Core.BaseModel;

namespace DORDEBEXWCS_Model.Models
{
    public class Sys_User : BaseEntity
    {
        [Key]
        public int UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Lower-case hex MD5 of the password, the form in which Sys_UserService writes and
        /// compares it.
        /// </summary>
        public string UserPwd { get; set; }
        public string UserTrueName { get; set; }
        /// <summary>
        /// Sys_MenuService treats role 1 as super admin, which sees every enabled menu and every
        /// action.
        /// </summary>
        public int RoleId { get; set; }
        public int TenantId { get; set; }
    }

    public class Sys_Role : BaseEntity
    {
        [Key]
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        /// <summary>
        /// Parent role id, which Sys_RoleService.GetAllChildren follows downward.
        /// </summary>
        public int ParentId { get; set; }
    }

    public class Sys_RoleAuth : BaseEntity
    {
        [Key]
        public int AuthId { get; set; }
        /// <summary>
        /// Each RoleId and MenuId pair may have at most one row, because GetMenuActions builds a
        /// dictionary keyed by MenuId and would throw on a duplicate.
        /// </summary>
        public int RoleId { get; set; }
        public int MenuId { get; set; }
        /// <summary>
        /// Comma-joined action values, e.g. "add,edit", as written by SavePermission.
        /// </summary>
        public string AuthValue { get; set; }
    }

    public class Sys_Menu : BaseEntity
    {
        [Key]
        public int MenuId { get; set; }
        public string MenuName { get; set; }
        /// <summary>
        /// DelMenu refuses to delete a menu while any other menu names it here.
        /// </summary>
        public int ParentId { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        /// <summary>
        /// JSON array of ActionDTO objects listing the actions this menu offers.
        /// </summary>
        public string Auth { get; set; }
        public int OrderNo { get; set; }
        /// <summary>
        /// Only menus with 1 appear in permission lists; GetMenu returns every menu regardless.
        /// </summary>
        public int Enable { get; set; } = 1;
    }

    public class Sys_Tenant : BaseEntity
    {
        [Key]
        public int TenantId { get; set; }
        public string TenantName { get; set; }
        /// <summary>
        /// Compared with TenantTypeEnum.Separate to decide whether the tenant gets its own database
        /// file.
        /// </summary>
        public int TenantType { get; set; }
    }

    public class Sys_Dictionary : BaseEntity
    {
        [Key]
        public int DicId { get; set; }
        public string DicNo { get; set; }
        public string DicName { get; set; }
        public string Config { get; set; }
        /// <summary>
        /// GetVueDictionary returns only dictionaries where this is 1.
        /// </summary>
        public int Enable { get; set; } = 1;
    }

    public class Sys_DictionaryList : BaseEntity
    {
        [Key]
        public int DicListId { get; set; }
        /// <summary>
        /// Links each item to its Sys_Dictionary; OrderNo sets the item order within it.
        /// </summary>
        public int DicId { get; set; }
        public string DicValue { get; set; }
        public string DicName { get; set; }
        public int OrderNo { get; set; }
    }

    public class Sys_Log : BaseEntity
    {
        [Key]
        public int Id { get; set; }
        public string Url { get; set; }
        public string RequestParam { get; set; }
        public string ResponseParam { get; set; }
        public string UserName { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public int ElapsedTime { get; set; }
    }
}
