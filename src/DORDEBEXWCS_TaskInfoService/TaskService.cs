/*
 * Keeps WCS tasks in the database and moves each one through the ordered states of a TaskFlow
 * built from its task type. ReceiveWMSTask validates a batch and inserts each task at its flow's
 * first state. The state-changing methods all go through Change, which loads the task, lets a
 * delegate set the new state, logs a Dt_TaskExecuteDetail row and, once the flow's last state is
 * reached, moves the task into the history table, all in one SaveChanges. WriteBrplc writes a
 * value to a running device that has a matching command protocol.
 */
using Newtonsoft.Json;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core.DB;
using DORDEBEXWCS_ITaskInfoService;
using DORDEBEXWCS_Model.Models;
using DORDEBEXWCS_QuartzJob;
using DORDEBEXWCS_QuartzJob.Models;

namespace DORDEBEXWCS_TaskInfoService
{
    public class TaskService : ServiceBase<Dt_Task>, ITaskService
    {
        public TaskService(WCSDbContext db) : base(db)
        {
        }

        /// <summary>
        /// Queues a detail row without saving it. The row snapshots the task's state and addresses
        /// at call time, so callers set the new state first and save afterwards. TaskStatusRecovery
        /// reads these rows back.
        /// </summary>
        private void AddDetail(Dt_Task task, string description)
        {
            Db.Add(new Dt_TaskExecuteDetail
            {
                TaskNum = task.TaskNum,
                TaskState = task.TaskState,
                CurrentAddress = task.CurrentAddress,
                NextAddress = task.NextAddress,
                Description = description
            });
        }

        /// <summary>
        /// The delegate changes the task and returns the log text, or returns null to refuse. A
        /// refusal returns an error before anything is logged or saved.
        /// </summary>
        private WebResponseContent Change(int taskNum, Func<Dt_Task, TaskFlow, string> change)
        {
            Dt_Task task = Set.FirstOrDefault(x => x.TaskNum == taskNum);
            if (task == null)
            {
                return WebResponseContent.Instance.Error($"未找到任务{taskNum}");
            }
            TaskFlow flow = new TaskFlow(task.TaskType);
            string description = change(task, flow);
            if (description == null)
            {
                return WebResponseContent.Instance.Error($"任务{taskNum}当前状态[{flow.Description(task.TaskState)}]不能执行此操作");
            }
            task.ModifyDate = DateTime.Now;
            AddDetail(task, description);
            // On reaching the flow's last step, the task leaves the live set and a JSON round-trip
            // copy goes into Dt_Task_hty. Later calls with that number then return not found.
            if (task.TaskState == flow.Steps.Last())
            {
                Set.Remove(task);
                Db.Add(JsonConvert.DeserializeObject<Dt_Task_hty>(JsonConvert.SerializeObject(task)));
            }
            Db.SaveChanges();
            return WebResponseContent.Instance.OK(description, task);
        }

        public WebResponseContent ReceiveWMSTask(List<Dt_Task> taskDTOs)
        {
            if (taskDTOs == null || taskDTOs.Count == 0)
            {
                return WebResponseContent.Instance.Error("任务列表不能为空");
            }
            List<int> taskNums = taskDTOs.Select(x => x.TaskNum).ToList();
            // The whole batch is rejected and nothing is added if a number repeats in the list or
            // already exists live or in history. For example, [5, 5] gives 1 distinct against a
            // count of 2.
            if (taskNums.Distinct().Count() != taskNums.Count || Set.Any(x => taskNums.Contains(x.TaskNum)) || Db.Set<Dt_Task_hty>().Any(x => taskNums.Contains(x.TaskNum)))
            {
                return WebResponseContent.Instance.Error("任务号重复");
            }
            foreach (Dt_Task task in taskDTOs)
            {
                // Zeroing the key keeps an id sent by WMS from being used as this table's key.
                task.TaskId = 0;
                // Incoming state and addresses are overwritten: each task starts at its flow's
                // first step, located at its source and heading to its target.
                task.TaskState = new TaskFlow(task.TaskType).Steps[0];
                task.CurrentAddress = task.SourceAddress;
                task.NextAddress = task.TargetAddress;
                Set.Add(task);
                AddDetail(task, "接收WMS任务");
            }
            Db.SaveChanges();
            return WebResponseContent.Instance.OK("接收成功");
        }

        public WebResponseContent UpdateTaskStatusToNext(int taskNum) => Change(taskNum, (task, flow) =>
        {
            // Refuses when the state is not in the flow or is already the last one. With steps [A,
            // B, C] and state B, index 1 becomes C, and Change then archives the task.
            int index = flow.Steps.IndexOf(task.TaskState);
            if (index < 0 || index == flow.Steps.Count - 1) return null;
            task.TaskState = flow.Steps[index + 1];
            return $"任务状态更新为:{flow.Description(task.TaskState)}";
        });

        public WebResponseContent RollbackTaskStatusToLast(int taskNum) => Change(taskNum, (task, flow) =>
        {
            int index = flow.Steps.IndexOf(task.TaskState);
            // Index 0 (the first step) and -1 (a state not in Steps) both refuse.
            if (index <= 0) return null;
            task.TaskState = flow.Steps[index - 1];
            return $"任务状态回滚为:{flow.Description(task.TaskState)}";
        });

        public WebResponseContent UpdateTaskExceptionMessage(int taskNum, string message) => Change(taskNum, (task, flow) =>
        {
            // The current state is not checked, so repeated calls overwrite the message and log
            // another detail row each time.
            task.TaskState = flow.ExceptionState;
            task.ExceptionMessage = message;
            return $"任务异常:{message}";
        });

        public WebResponseContent TaskStatusRecovery(int taskNum) => Change(taskNum, (task, flow) =>
        {
            if (task.TaskState != flow.ExceptionState) return null;
            // Takes the newest detail row for this task whose state is not the exception state.
            // Because the exception itself was logged with that state, this is the state before
            // it. With no such row, FirstOrDefault gives 0.
            task.TaskState = Db.Set<Dt_TaskExecuteDetail>().Where(x => x.TaskNum == taskNum && x.TaskState != flow.ExceptionState)
                .OrderByDescending(x => x.TaskDetailId).Select(x => x.TaskState).FirstOrDefault();
            task.ExceptionMessage = null;
            return $"任务状态恢复为:{flow.Description(task.TaskState)}";
        });

        public WebResponseContent WriteBrplc(string Nexadd)
        {
            // The loop returns at the first device carrying a Nexadd command protocol, whether the
            // write succeeds or throws, so later devices are never tried.
            foreach (IDevice device in QuartzJobHostedService.Devices)
            {
                Dt_DeviceProtocol protocol = device.Protocols.FirstOrDefault(x => x.DeviceProParamType == "DeviceCommand" && x.DeviceProParamName == "Nexadd");
                if (protocol == null) continue;
                try
                {
                    device.Communicator.Write(protocol.Address, protocol.DeviceProDataType, Nexadd, protocol.DeviceProDataLength);
                    return WebResponseContent.Instance.OK("写入成功");
                }
                catch (Exception ex)
                {
                    return WebResponseContent.Instance.Error($"写入失败:{ex.Message}");
                }
            }
            return WebResponseContent.Instance.Error("未找到已启动设备的参数Nexadd");
        }
    }
}
