/*
 * Device and protocol rows loaded at startup. Each protocol row is tied to its device by DeviceId
 * and describes one PLC parameter of one child station. It also builds the address string that the
 * communicator reads or writes.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using DORDEBEXWCS_Core.BaseModel;

namespace DORDEBEXWCS_QuartzJob.Models
{
    public class Dt_DeviceInfo : BaseEntity
    {
        [Key]
        public int Id { get; set; }
        public string DeviceCode { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string DevicePlcType { get; set; }
        public string DeviceIp { get; set; }
        public int DevicePort { get; set; }
        public int DeviceStatus { get; set; }
    }

    public class Dt_DeviceProtocol : BaseEntity
    {
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// Matches Dt_DeviceInfo.Id.
        /// </summary>
        public int DeviceId { get; set; }
        public string DeviceChildCode { get; set; }
        public string DeviceProDataBlock { get; set; }
        public decimal DeviceProOffset { get; set; }
        public string DeviceProDataType { get; set; }
        public int DeviceProDataLength { get; set; }
        public string DeviceProParamName { get; set; }
        /// <summary>
        /// CommonConveyorLine reads through ReadDeviceCommand rows and writes through DeviceCommand
        /// rows.
        /// </summary>
        public string DeviceProParamType { get; set; }
        public string DeviceProParamDes { get; set; }
        public string DeviceProRemark { get; set; }

        /// <summary>
        /// Joins block and offset with a dot, formatting the offset in invariant culture with at
        /// most one fractional digit. For example, block DB100 with offset 20 gives DB100.20, and
        /// offset 20.5 gives DB100.20.5.
        /// </summary>
        public string Address => $"{DeviceProDataBlock}.{DeviceProOffset.ToString("0.#", CultureInfo.InvariantCulture)}";
    }
}
