/*
 * Defines numeric codes for task statuses and task types, every member labelled by a Description
 * attribute; the hundreds digit groups them, with 1xx for outbound, 2xx for inbound, 3xx for
 * relocation and 4xx for other.
 */
using System.ComponentModel;

namespace DORDEBEXWCS_Common.TaskEnum
{
    /// <summary>
    /// Inbound codes rise as the task moves from the line stage (210) to the SC stage (220), and
    /// finish and exception sit at 290 and 299, above every in-progress value.
    /// </summary>
    public enum TaskInStatusEnum
    {
        [Description("新建入库任务")]
        InNew = 200,
        [Description("输送线入库执行中")]
        Line_InExecuting = 210,
        [Description("堆垛机入库执行中")]
        SC_InExecuting = 220,
        [Description("入库任务完成")]
        InFinish = 290,
        [Description("入库任务异常")]
        InException = 299
    }

    /// <summary>
    /// Outbound runs the other way round: SC stage 110 comes before line stage 120, then 190 or
    /// 199.
    /// </summary>
    public enum TaskOutStatusEnum
    {
        [Description("新建出库任务")]
        OutNew = 100,
        [Description("堆垛机出库执行中")]
        SC_OutExecuting = 110,
        [Description("输送线出库执行中")]
        Line_OutExecuting = 120,
        [Description("出库任务完成")]
        OutFinish = 190,
        [Description("出库任务异常")]
        OutException = 199
    }

    public enum TaskInboundTypeEnum
    {
        [Description("入库")]
        Inbound = 200,
        [Description("空托盘入库")]
        InTray = 201
    }

    public enum TaskOutboundTypeEnum
    {
        [Description("出库")]
        Outbound = 100,
        [Description("空托盘出库")]
        OutTray = 101
    }

    public enum TaskRelocationTypeEnum
    {
        [Description("库内移库")]
        Relocation = 300
    }

    public enum TaskOtherTypeEnum
    {
        [Description("其他")]
        Other = 400
    }
}
