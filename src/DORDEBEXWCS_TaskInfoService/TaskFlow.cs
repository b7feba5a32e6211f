/*
 * Picks the status enum for a task type and splits it into ordered normal steps and one exception
 * state, taking display text from each member's Description.
 */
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
            // Types defined in TaskInboundTypeEnum use the inbound status enum; every other value,
            // known or not, uses the outbound one.
            _statusEnum = Enum.IsDefined(typeof(TaskInboundTypeEnum), taskType) ? typeof(TaskInStatusEnum) : typeof(TaskOutStatusEnum);
            List<int> values = Enum.GetValues(_statusEnum).Cast<int>().ToList();
            // Takes the first member whose name ends in Exception, and throws if the enum has
            // none.
            ExceptionState = values.First(x => Enum.GetName(_statusEnum, x).EndsWith("Exception"));
            Steps = values.Where(x => x != ExceptionState).OrderBy(x => x).ToList();
        }

        public List<int> Steps { get; }

        public int ExceptionState { get; }

        /// <summary>
        /// Falls back to the state number as text when no description is found.
        /// </summary>
        public string Description(int state) => _statusEnum.GetField(Enum.GetName(_statusEnum, state) ?? "")?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? state.ToString();
    }
}
