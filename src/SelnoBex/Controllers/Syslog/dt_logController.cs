/*
 * Serves system log entries at api/dt_log. GetLogList takes no input, while GetLogData reads its
 * filter parameters from the JSON body; both return the service's WebResponseContent directly.
 */
namespace SelnoBex.Controllers.Syslog
{
    [Route("api/dt_log"), ApiController]
    public class dt_logController : ApiBaseController<ISys_LogService, Sys_Log>
    {
        readonly IHttpContextAccessor _httpContextAccessor;
        public dt_logController(ISys_LogService service, IHttpContextAccessor httpContextAccessor) : base(service)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Both actions accept only POST.
        /// </summary>
        [HttpPost, Route("GetLogList")]
        public WebResponseContent GetLogList()
        {
              return Service.GetLogList();
        }
        [HttpPost, Route("GetLogData")]
        public WebResponseContent GetLogData([FromBody]GetLogParm parm)
        {
              return Service.GetLogData(parm);
        }
    }
}
