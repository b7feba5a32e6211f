/*
 * Exposes device records at api/DeviceInfo and adds GetDeviceProInfos, which awaits a query on the
 * concrete DeviceInfoService and returns the resulting DTO list as the response body.
 */
namespace SelnoBex.Controllers.QuartzJob
{
    /// <summary>
    /// 设备控制器
    /// </summary>
    [Route("api/DeviceInfo"), ApiController]
    public class DeviceInfoController : ApiBaseController<DeviceInfoService, Dt_DeviceInfo>
    {
        readonly IHttpContextAccessor _httpContextAccessor;
        public DeviceInfoController(DeviceInfoService service, IHttpContextAccessor httpContextAccessor) : base(service)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// AllowAnonymous lets this action run without an authenticated user.
        /// </summary>
        [HttpPost, Route("GetDeviceProInfos"), AllowAnonymous]
        public async Task<List<DeviceInfoDTO>> GetDeviceProInfos()
        {
            return await Service.QueryDeviceProInfos();
        }
    }
}
