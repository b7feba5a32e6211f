/*
 * Reads a task's execution details and its state flow. GetDetailInfo lists the recorded steps.
 * GetDetailDatas finds the task in the live table, or else the history table, and lays out every
 * step of its TaskFlow, marking the one the task is in.
 */
using Microsoft.EntityFrameworkCore;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_ITaskInfoService;
using DORDEBEXWCS_Model.Models;

namespace DORDEBEXWCS_TaskInfoService
{
    public class TaskExecuteDetailService : ServiceBase<Dt_TaskExecuteDetail>, ITaskExecuteDetailService
    {
        public TaskExecuteDetailService(WCSDbContext db) : base(db)
        {
        }

        /// <summary>
        /// Rows are ordered by TaskDetailId; an unknown task number gives an empty list, not an
        /// error.
        /// </summary>
        public WebResponseContent GetDetailInfo(int taskNum) =>
            WebResponseContent.Instance.OK(data: Set.AsNoTracking().Where(x => x.TaskNum == taskNum).OrderBy(x => x.TaskDetailId).ToList());

        public WebResponseContent GetDetailDatas(int taskNum)
        {
            // The live table is checked first. A history row works here because Dt_Task_hty
            // derives from Dt_Task.
            Dt_Task task = Db.Set<Dt_Task>().AsNoTracking().FirstOrDefault(x => x.TaskNum == taskNum)
                ?? Db.Set<Dt_Task_hty>().AsNoTracking().FirstOrDefault(x => x.TaskNum == taskNum);
            if (task == null)
            {
                return WebResponseContent.Instance.Error($"未找到任务{taskNum}");
            }
            TaskFlow flow = new TaskFlow(task.TaskType);
            // A task in its exception state matches no step, since TaskFlow leaves that state out
            // of Steps, so IsCurrent is then false for every step.
            return WebResponseContent.Instance.OK(data: flow.Steps.Select(x => new
            {
                TaskState = x,
                Description = flow.Description(x),
                IsCurrent = x == task.TaskState
            }));
        }
    }

    public class Task_HtyService : ServiceBase<Dt_Task_hty>, ITask_HtyService
    {
        public Task_HtyService(WCSDbContext db) : base(db)
        {
        }
    }
}
