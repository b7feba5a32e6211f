/*
 * HTTP endpoints for Dt_Task records under api/Task, each passing its arguments unchanged to
 * ITaskService and returning that service's WebResponseContent. The task receiver accepts a list
 * of tasks sent by WMS. The other actions identify a task by its number and update its exception
 * message, move it to the next status, restore its status, roll it back to the last status, or
 * pass a string to WriteBrplc.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORDEBEXWCS_Common.TaskEnum;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseController;
using DORDEBEXWCS_ITaskInfoService;
using DORDEBEXWCS_Model.Models;

namespace AlleVel.Controllers.Task
{
    [Route("api/Task")]
    [ApiController]
    public class TaskController : ApiBaseController<ITaskService, Dt_Task>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        public TaskController(ITaskService service, IHttpContextAccessor httpContextAccessor)
            : base(service)
        {
            _httpContextAccessor = httpContextAccessor;
        }
        /// <summary>
        /// 接收WMS下发的任务
        /// </summary>
        /// <param name="taskDTOs">任务实体</param>
        /// <returns>返回接收成功或者失败</returns>
        [HttpPost, Route("ReceiveTask")]
        [AllowAnonymous]
        public WebResponseContent ReceiveWMSTask([FromBody] List<Dt_Task> taskDTOs)
        {
            return Service.ReceiveWMSTask(taskDTOs);
        }

        [HttpPost, HttpGet, Route("UpdateTaskExceptionMessage")]
        public WebResponseContent UpdateTaskExceptionMessage(int taskNum, string message)
        {
            return Service.UpdateTaskExceptionMessage(taskNum, message);
        }

        [HttpPost, HttpGet, Route("UpdateTaskStatusToNext")]
        public WebResponseContent UpdateTaskStatusToNext(int taskNum)
        {
            return Service.UpdateTaskStatusToNext(taskNum);
        }

        [HttpPost, HttpGet, Route("TaskStatusRecovery")]
        public WebResponseContent TaskStatusRecovery(int taskNum)
        {
            return Service.TaskStatusRecovery(taskNum);
        }

        [HttpPost, HttpGet, Route("RollbackTaskStatusToLast")]
        public WebResponseContent RollbackTaskStatusToLast(int taskNum)
        {
            return Service.RollbackTaskStatusToLast(taskNum);
        }

        [HttpPost, HttpGet, Route("WriteBrplc")]
        public WebResponseContent WriteBrplc([FromBody] string Nexadd)
        {
            return Service.WriteBrplc(Nexadd);
        }
    }
}
