/*
 * Exposes menu endpoints under api/Sys_Menu, each forwarding to the ISys_MenuService that the base
 * class holds as Service. The read actions wrap the service result with Json. Saving is gated on
 * the current user's id. Deletion returns the service's WebResponseContent directly for the
 * framework to serialize.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseController;
using DORDEBEXWCS_Core.BaseModel;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model.Models;
using Microsoft.Extensions.Primitives;
using DORDEBEXWCS_Core.Filter;
using DORDEBEXWCS_Model;
using DORDEBEXWCS_Core.Authorization;
using DORDEBEXWCS_Core.Utilities;
using DORDEBEXWCS_Core.Extensions;

namespace AlleVel.Controllers
{

    [Route("api/Sys_Menu")]
    [ApiController]
    public class Sys_MenuController : ApiBaseController<ISys_MenuService, Sys_Menu>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        public Sys_MenuController(ISys_MenuService menuService, IHttpContextAccessor httpContextAccessor) : base(menuService)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Accepts both GET and POST and returns the menu and action list that the service builds
        /// for the current user.
        /// </summary>
        [HttpGet, HttpPost, Route("getTreeMenu")]
        public IActionResult GetTreeMenu()
        {
            return Json(Service.GetCurrentMenuActionList());
        }

        [HttpPost, Route("getMenu")]
        public IActionResult GetMenu()
        {
            return Json(Service.GetMenu());
        }

        [HttpPost, Route("getTreeItem")]
        public IActionResult GetTreeItem(int menuId) {
            return Json(Service.GetTreeItem(menuId));
        }

        [HttpPost, Route("save")]
        public ActionResult Save([FromBody] Sys_Menu menu)
        {
            // Only the user whose UserId is 1 may save; any other user gets an error response and
            // the service is never called.
            if (App.User.UserId == 1)
            {
                return Json(Service.Save(menu));
            }
            else
            {
                return Json(WebResponseContent.Instance.Error($"仅限超级管理员修改数据"));
            }
        }

        [HttpPost, Route("delMenu")]
        public WebResponseContent DelMenu(int menuId)
        {
            return Service.DelMenu(menuId);
        }
    }
}
