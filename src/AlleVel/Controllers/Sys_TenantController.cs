/*
 * Exposes a tenant endpoint under api/tenant. Its one action passes its query values to
 * ISys_TenantService, reached through the base class's Service property, and returns the service's
 * WebResponseContent unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseController;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model.Models;

namespace AlleVel.Controllers
{


    [Route("api/tenant")]
    [ApiController]
    public class Sys_TenantController : ApiBaseController<ISys_TenantService, Sys_Tenant>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        public Sys_TenantController(ISys_TenantService tenantService, IHttpContextAccessor httpContextAccessor) : base(tenantService)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        //初始化租户方法
        /// <summary>
        /// 初始化租户方法  必传参数有 tenantName  租户名称    参数 tenantType  租户类型  0:共享数据库模式  1:单独数据模式
        /// </summary>
        /// <param name="tenantName"></param> 
        /// <returns></returns>
        [HttpGet, Route("initTenantInfo")]
        public WebResponseContent InitTenantInfo(string tenantName, int tenantType)
        {
            // Because this is a GET, both values are bound from the query string; tenantType is
            // passed on here without any range check.
            return Service.InitTenantInfo(tenantName, tenantType);
        }

    }
}
