/*
 * A device row plus its protocol rows. DeviceType and DevicePlcType hold class names that the job
 * host resolves by reflection at startup.
 */
using DORDEBEXWCS_QuartzJob.Models;

namespace DORDEBEXWCS_QuartzJob.DTO
{
    public class DeviceInfoDTO
    {
        public int Id { get; set; }
        public string DeviceCode { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string DevicePlcType { get; set; }
        public string DeviceIp { get; set; }
        public int DevicePort { get; set; }
        public int DeviceStatus { get; set; }
        /// <summary>
        /// Filled by DeviceInfoService.QueryDeviceProInfos.
        /// </summary>
        public List<Dt_DeviceProtocol> ProtocolList { get; set; }
    }
}
