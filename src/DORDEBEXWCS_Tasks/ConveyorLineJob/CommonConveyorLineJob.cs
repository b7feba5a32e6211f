/*
 * A Quartz job that polls one conveyor line and hands new tasks to its stations. For each station
 * code that has a HandShake read protocol and whose HandShake reads true, it finds a task at that
 * address in the new inbound or outbound state. It maps the task to ConveyorLineTaskCommand,
 * writes each property to the line, then advances the task one step.
 */
using AutoMapper;
using Quartz;
using DORDEBEXWCS_Common.TaskEnum;
using DORDEBEXWCS_Core.BaseModel;
using DORDEBEXWCS_Core.NLogManager;
using DORDEBEXWCS_ITaskInfoService;
using DORDEBEXWCS_Model.Models;
using DORDEBEXWCS_QuartzJob;
using DORDEBEXWCS_Tasks.ConveyorLineJob;

namespace DORDEBEXWCS_Tasks
{
    [DisallowConcurrentExecution]
    public class CommonConveyorLineJob : IJob
    {
        private readonly ITaskService _taskService;
        private readonly IMapper _mapper;

        public CommonConveyorLineJob(ITaskService taskService, IMapper mapper)
        {
            _taskService = taskService;
            _mapper = mapper;
        }

        public ValueTask Execute(IJobExecutionContext context, CancellationToken cancellationToken)
        {
            // The line object arrives through the job data map under JobParams, and the cast
            // throws if another type is stored there.
            CommonConveyorLine conveyorLine = (CommonConveyorLine)context.JobDetail.JobDataMap["JobParams"];
            // If the line is not connected and reconnecting fails, the run ends without touching
            // any station.
            if (!conveyorLine.Communicator.IsConnected && !conveyorLine.Communicator.Connect())
            {
                return ValueTask.CompletedTask;
            }
            foreach (string childCode in conveyorLine.Protocols.Where(x => x.DeviceProParamType == "ReadDeviceCommand" && x.DeviceProParamName == "HandShake").Select(x => x.DeviceChildCode))
            {
                try
                {
                    if (!conveyorLine.GetValue<bool>("HandShake", childCode)) continue;
                    Dt_Task task = _taskService.GetPageData(new PageDataOptions { Wheres = { ["CurrentAddress"] = childCode } }).Rows
                        .FirstOrDefault(x => x.TaskState == (int)TaskInStatusEnum.InNew || x.TaskState == (int)TaskOutStatusEnum.OutNew);
                    if (task == null) continue;
                    ConveyorLineTaskCommand command = _mapper.Map<ConveyorLineTaskCommand>(task);
                    // Each command property is written under its own name to the station, so
                    // adding a property adds a write.
                    foreach (var property in typeof(ConveyorLineTaskCommand).GetProperties())
                    {
                        conveyorLine.SetValue(property.Name, property.GetValue(command), childCode);
                    }
                    // The task advances only after every write has succeeded. If a write throws,
                    // the task stays in its new state and is picked up again on a later handshake.
                    // The returned result is not checked.
                    _taskService.UpdateTaskStatusToNext(task.TaskNum);
                    NLogHelper.Info($"输送线{conveyorLine.DeviceCode}站台{childCode}下发任务{task.TaskNum}");
                }
                catch (Exception ex)
                {
                    NLogHelper.Error($"输送线{conveyorLine.DeviceCode}站台{childCode}作业失败", ex);
                }
            }
            return ValueTask.CompletedTask;
        }
    }
}
