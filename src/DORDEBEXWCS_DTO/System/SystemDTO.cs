/*
 * Transfer shapes for the menu, role, permission, dictionary and log endpoints. AutoMapper fills
 * MenuDTO from Sys_Menu. RoleNodes is the flat list that Sys_RoleService.GetAllChildren builds.
 * UserPermissionDTO, with its ActionDTO list, is returned by the permission tree calls and posted
 * back to SavePermission.
 */
namespace DORDEBEXWCS_DTO.System
{
    public class MenuDTO
    {
        public int MenuId { get; set; }
        public string MenuName { get; set; }
        public int ParentId { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public int OrderNo { get; set; }
    }

    public class RoleNodes
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string RoleName { get; set; }
    }

    public class UserPermissionDTO
    {
        public int Id { get; set; }
        public int Pid { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new DTO never carries null Actions.
        /// </summary>
        public List<ActionDTO> Actions { get; set; } = new List<ActionDTO>();
    }

    public class ActionDTO
    {
        public string Text { get; set; }
        /// <summary>
        /// Matched against the comma-separated entries of Sys_RoleAuth.AuthValue.
        /// </summary>
        public string Value { get; set; }
    }

    public class VueDictionaryDTO
    {
        public string DicNo { get; set; }
        public string Config { get; set; }
        /// <summary>
        /// Holds the item list that Sys_DictionaryService builds for each dictionary; SaveCache
        /// keeps its default there.
        /// </summary>
        public object Data { get; set; }
        public bool SaveCache { get; set; } = true;
    }

    public class GetLogParm
    {
        public string Path { get; set; }
    }
}
