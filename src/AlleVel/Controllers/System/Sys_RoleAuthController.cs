/*
 * Serves Sys_RoleAuth records at api/Sys_RoleAuth through inherited base-controller actions, the
 * constructor only handing the service to the base.
 */
namespace AlleVel.Controllers.System
{
    /// <summary>
    /// 角色对菜单的权限
    /// </summary>
    [Route("api/Sys_RoleAuth"), ApiController]
    public class Sys_RoleAuthController : ApiBaseController<ISys_RoleAuthService, Sys_RoleAuth>
    {
        public Sys_RoleAuthController(ISys_RoleAuthService service) : base(service)
        {
        }
    }
}
