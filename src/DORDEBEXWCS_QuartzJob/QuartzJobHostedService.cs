/*
 * Starts a polling job for each enabled device when the host starts, and tears them down when it
 * stops. StartAsync loads the devices with their protocol rows. For each one it builds a
 * communicator and a device object by class name, connects, and schedules a job from the
 * DORDEBEXWCS_Tasks assembly that receives the device through its job data. Started devices are
 * kept in the static Devices list; StopAsync disconnects and clears them after the scheduler has
 * shut down.
 */
using System.Reflection;
using Autofac;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Quartz;
using DORDEBEXWCS_Communicator;
using DORDEBEXWCS_Core.NLogManager;
using DORDEBEXWCS_QuartzJob.DeviceEnum;
using DORDEBEXWCS_QuartzJob.DTO;
using DORDEBEXWCS_QuartzJob.Service;

namespace DORDEBEXWCS_QuartzJob
{
    public class QuartzJobHostedService : IHostedService
    {
        /// <summary>
        /// Shared across the process; a device is added only when its whole setup has run to the
        /// end.
        /// </summary>
        public static List<IDevice> Devices { get; } = new List<IDevice>();

        private readonly ISchedulerFactory _schedulerFactory;
        private readonly IServiceScopeFactory _scopeFactory;
        private IScheduler _scheduler;

        public QuartzJobHostedService(ISchedulerFactory schedulerFactory, IServiceScopeFactory scopeFactory)
        {
            _schedulerFactory = schedulerFactory;
            _scopeFactory = scopeFactory;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            List<DeviceInfoDTO> deviceInfos;
            // A scope is needed because DeviceInfoService depends on the database context. The
            // scope is disposed once the list is loaded, before any job runs.
            using (IServiceScope scope = _scopeFactory.CreateScope())
            {
                deviceInfos = await scope.ServiceProvider.GetRequiredService<DeviceInfoService>().QueryDeviceProInfos();
            }
            _scheduler = await _schedulerFactory.GetScheduler(cancellationToken);
            Assembly tasks = Assembly.Load("DORDEBEXWCS_Tasks");
            // Devices with any DeviceStatus other than Enable (1) are skipped without logging.
            foreach (DeviceInfoDTO deviceInfo in deviceInfos.Where(x => x.DeviceStatus == (int)DeviceStatusEnum.Enable))
            {
                try
                {
                    // Matches by class name. No match makes First throw, which the catch logs so
                    // the remaining devices still start.
                    Type plcType = typeof(BaseCommunicator).Assembly.GetTypes().First(x => x.Name == deviceInfo.DevicePlcType);
                    BaseCommunicator communicator = (BaseCommunicator)Activator.CreateInstance(plcType, deviceInfo.DeviceIp, deviceInfo.DevicePort);
                    communicator.Connect();
                    // For example, DeviceType "CommonConveyorLine" picks that class here and
                    // CommonConveyorLineJob as the job type below.
                    Type deviceType = typeof(IDevice).Assembly.GetTypes().First(x => x.Name == deviceInfo.DeviceType);
                    IDevice device = (IDevice)Activator.CreateInstance(deviceType, communicator, deviceInfo);
                    // Job and trigger both use DeviceCode as their identity, so a second device
                    // with the same code fails in ScheduleJob and is logged.
                    IJobDetail job = JobBuilder.Create().OfType(tasks.GetTypes().First(x => x.Name == deviceInfo.DeviceType + "Job")).WithIdentity(deviceInfo.DeviceCode).Build();
                    // Jobs read the device object back under the key JobParams.
                    job.JobDataMap.Add("JobParams", device);
                    // The trigger fires immediately and then every second with no end.
                    await _scheduler.ScheduleJob(job, TriggerBuilder.Create().WithIdentity(deviceInfo.DeviceCode).StartNow()
                        .WithSimpleSchedule(x => x.WithInterval(TimeSpan.FromSeconds(1)).RepeatForever()).Build());
                    Devices.Add(device);
                    NLogHelper.Info($"设备{deviceInfo.DeviceCode}已启动,PLC连接状态:{communicator.IsConnected}");
                }
                catch (Exception ex)
                {
                    NLogHelper.Error($"设备{deviceInfo.DeviceCode}启动失败", ex);
                }
            }
            // The scheduler starts only after all jobs are registered.
            await _scheduler.Start(cancellationToken);
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            if (_scheduler != null)
            {
                // Passing true waits for running jobs to finish, so no job is still using a
                // communicator when the line below disconnects it.
                await _scheduler.Shutdown(true, cancellationToken);
            }
            Devices.ForEach(x => x.Communicator.Disconnect());
            Devices.Clear();
        }
    }

    public class QuartzJobAutofacModuleRegister : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Registers every IJob class in the tasks assembly under its own type, so the
            // container can build the job types scheduled above.
            builder.RegisterAssemblyTypes(Assembly.Load("DORDEBEXWCS_Tasks")).Where(x => typeof(IJob).IsAssignableFrom(x)).AsSelf();
        }
    }
}
