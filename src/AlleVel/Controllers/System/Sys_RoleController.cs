/*
 * Handles role management requests at api/Sys_Role, with each action delegating to
 * ISys_RoleService and wrapping the service's result in a JSON response. Only GetUserChildRoles
 * adds logic of its own, reshaping the child-role list for users who are not super administrators.
 * The permission actions pass their inputs straight through to the service.
 */
using DORDEBEXWCS_Core.Enums;
using DORDEBEXWCS_DTO.System;
using DORDEBEXWCS_Model.Models.System;

namespace AlleVel.Controllers.System
{
    /// <summary>
    /// 角色管理
    /// </summary>
    [Route("api/Sys_Role"), ApiController]
    public class Sys_RoleController : ApiBaseController<ISys_RoleService, Sys_Role>
    {
        readonly IHttpContextAccessor _httpContextAccessor;
        public Sys_RoleController(ISys_RoleService service,
            IHttpContextAccessor httpContextAccessor)
            : base(service)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// 加载当前角色
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("getUserChildRoles")]
        public IActionResult GetUserChildRoles()
        {
            // The role comes from the signed-in user rather than from request input, so this
            // action always reads the tree under the caller's own role.
            int roleId = App.User.RoleId;
            var list = Service.GetAllChildren(roleId);
            // Super administrators receive the service list unchanged, without the extra root
            // entry.
            if (App.User.IsSuperAdmin)
            {
                return Json(WebResponseContent.Instance.OK(data: list));
            }
            // The caller's own node is copied with ParentId 0 and appended so it also shows as a
            // root. For example, roleId 5 with entries {5, parent 2} and {7, parent 5} gains {5,
            // parent 0}. If no entry has Id 5, nothing is added.
            var expandList = list.Where(x => x.Id == roleId).Select(s => new RoleNodes
            {
                Id = s.Id,
                ParentId = 0,
                RoleName = s.RoleName,
            }).ToList();

            list.AddRange(expandList);

            return Json(WebResponseContent.Instance.OK(data: list));
        }

        /// <summary>
        /// 加载当前角色可以分配的菜单和按钮权限列表
        /// </summary>
        /// <returns></returns>
        [HttpPost, Route("getCurrentTreePermission")]
        public IActionResult GetCurrentTreePermission()
        {
            return Json(Service.GetCurrentTreePermission());
        }

        /// <summary>
        /// 获取指定角色的菜单权限树
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpPost, Route("getUserTreePermission")]
        public IActionResult GetUserTreePermission(int roleId)
        {
            var response = Service.GetUserTreePermission(roleId);
            return Json(response);
        }

        /// <summary>
        /// 保存角色分配的权限
        /// </summary>
        /// <param name="userPermissions"></param>
        /// <param name="roleId"></param>
        /// <returns></returns>
        [HttpPost, Route("savePermission")]
        public IActionResult SavePermission([FromBody]List<UserPermissionDTO> userPermissions, int roleId)
        {
            // Under ApiController binding, the permission list is read from the JSON body, and
            // roleId, a simple type, is read from the query string or route.
            return Json(Service.SavePermission(userPermissions, roleId));
        }
    }
}
