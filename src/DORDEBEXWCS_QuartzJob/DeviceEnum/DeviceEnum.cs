/*
 * Device on/off states, of which the job host starts only Enable devices, plus inbound and
 * outbound route directions.
 */
using System.ComponentModel;

namespace DORDEBEXWCS_QuartzJob.DeviceEnum
{
    public enum DeviceStatusEnum
    {
        [Description("禁用")]
        Disable = 0,
        [Description("启用")]
        Enable = 1
    }

    public enum RouterInOutType
    {
        [Description("入库")]
        In = 1,
        [Description("出库")]
        Out = 2
    }
}
