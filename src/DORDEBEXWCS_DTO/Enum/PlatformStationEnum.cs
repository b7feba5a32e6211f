/*
 * Platform station kinds (inbound, outbound, or both), each with a Chinese display description.
 */
using System.ComponentModel;

namespace DORDEBEXWCS_DTO.Enum
{
    public enum PlatformStationEnum
    {
        [Description("入库站台")]
        InStation = 1,
        [Description("出库站台")]
        OutStation = 2,
        [Description("出入库站台")]
        InOutStation = 3
    }
}
