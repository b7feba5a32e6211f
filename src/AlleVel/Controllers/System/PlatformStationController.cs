/*
 * Exposes PlatformStation records under the route api/PlatformStation by passing an
 * IPlatformStationService to the generic ApiBaseController; the class declares no actions of its
 * own, so any endpoints it has come from that base class.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Dynamic;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseController;
using DORDEBEXWCS_ISystemServices;
using DORDEBEXWCS_Model.Models.System;

namespace AlleVel.Controllers.System
{
    [Route("api/PlatformStation")]
    [ApiController]
    public class PlatformStationController : ApiBaseController<IPlatformStationService, PlatformStation>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        public PlatformStationController(IPlatformStationService service, IHttpContextAccessor httpContextAccessor)
            : base(service)
        {
            _httpContextAccessor = httpContextAccessor;
        }
    }
}
