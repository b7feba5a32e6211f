/*
 * Contracts for the task area. ITaskService moves a task, addressed by its TaskNum, through its
 * state steps, records exception text and takes in task lists from WMS. ITaskExecuteDetailService
 * reads a task's step history and its state flow. ITask_HtyService gives plain access to the
 * history table.
 */
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Model.Models;

namespace DORDEBEXWCS_ITaskInfoService
{
    public interface ITaskService : IService<Dt_Task>
    {
        WebResponseContent ReceiveWMSTask(List<Dt_Task> taskDTOs);
        WebResponseContent UpdateTaskStatusToNext(int taskNum);
        WebResponseContent RollbackTaskStatusToLast(int taskNum);
        WebResponseContent UpdateTaskExceptionMessage(int taskNum, string message);
        WebResponseContent TaskStatusRecovery(int taskNum);
        WebResponseContent WriteBrplc(string Nexadd);
    }

    public interface ITaskExecuteDetailService : IService<Dt_TaskExecuteDetail>
    {
        WebResponseContent GetDetailInfo(int taskNum);
        WebResponseContent GetDetailDatas(int taskNum);
    }

    public interface ITask_HtyService : IService<Dt_Task_hty>
    {
    }
}
