/*
 * Serves task execution details at api/TaskExecuteDetail. Both added actions answer GET and POST,
 * bind taskNum from the query, and return the service's WebResponseContent unchanged rather than
 * wrapping it in Json.
 */
namespace AlleVel.Controllers.Task
{
    /// <summary>
    /// 任务执行明细
    /// </summary>
    [Route("api/TaskExecuteDetail"), ApiController]
    public class TaskExecuteDetailController : ApiBaseController<ITaskExecuteDetailService, Dt_TaskExecuteDetail>
        {
        public TaskExecuteDetailController(ITaskExecuteDetailService service) : base(service)
        {
        }

        [HttpPost,HttpGet, Route("GetDetailInfo")]
        public WebResponseContent GetDetailInfo(int taskNum)
        {
              return Service.GetDetailInfo(taskNum);
        }
        /// <summary>
        /// Binding is the same as GetDetailInfo; only the service call differs.
        /// </summary>
        [HttpPost,HttpGet, Route("GetDetailDatas")]
        public WebResponseContent GetDetailDatas(int taskNum)
        {
              return Service.GetDetailDatas(taskNum);
        }
    }
}
