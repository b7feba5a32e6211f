using System.ComponentModel;
using System.Reflection;
using DORDEBEXWCS_Common.TaskEnum;

namespace DORDEBEXWCS_TaskInfoService
{
    public class TaskFlow
    {
        private readonly Type _statusEnum;

        public TaskFlow(int taskType)
        {
            _statusEnum = Enum.IsDefined(typeof(TaskInboundTypeEnum), taskType) ? typeof(TaskInStatusEnum) : typeof(TaskOutStatusEnum);
        }

        private IEnumerable<int> Values => Enum.GetValues(_statusEnum).Cast<int>();

        public List<int> Steps => Values.Where(x => x != ExceptionState).OrderBy(x => x).ToList();

        public int ExceptionState => Values.First(x => Enum.GetName(_statusEnum, x).EndsWith("Exception"));

        public string Description(int state) => _statusEnum.GetField(Enum.GetName(_statusEnum, state) ?? "")?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? state.ToString();
    }
}
