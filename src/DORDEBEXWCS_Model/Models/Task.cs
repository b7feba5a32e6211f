/*
 * Task entities: the live task, a history table with identical columns, and per-step execution
 * detail rows. Detail rows are linked to a task by TaskNum rather than TaskId.
 */
using System.ComponentModel.DataAnnotations;
using DORDEBEXWCS_Core.BaseModel;

namespace DORDEBEXWCS_Model.Models
{
    public class Dt_Task : BaseEntity
    {
        [Key]
        public int TaskId { get; set; }
        public int TaskNum { get; set; }
        public int WMSId { get; set; }
        public string PalletCode { get; set; }
        public int TaskType { get; set; }
        /// <summary>
        /// TaskFlow reads this as a TaskInStatusEnum or TaskOutStatusEnum value, choosing the enum
        /// by TaskType.
        /// </summary>
        public int TaskState { get; set; }
        public string SourceAddress { get; set; }
        public string TargetAddress { get; set; }
        public string CurrentAddress { get; set; }
        public string NextAddress { get; set; }
        public string ExceptionMessage { get; set; }
    }

    /// <summary>
    /// Inherits every column, so a history row can stand in for a Dt_Task; GetDetailDatas relies on
    /// this when the live table has no match.
    /// </summary>
    public class Dt_Task_hty : Dt_Task
    {
    }

    public class Dt_TaskExecuteDetail : BaseEntity
    {
        [Key]
        public int TaskDetailId { get; set; }
        public int TaskNum { get; set; }
        public int TaskState { get; set; }
        public string CurrentAddress { get; set; }
        public string NextAddress { get; set; }
        public string Description { get; set; }
    }
}
