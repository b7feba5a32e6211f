/*
 * A device abstraction polled by the scheduled jobs, and a conveyor line that talks to its PLC
 * through a communicator. Each call names a parameter and a station child code. The matching
 * protocol row supplies the address, data type and length passed to the communicator. Reads use
 * only ReadDeviceCommand rows and writes only DeviceCommand rows, so a parameter used both ways
 * needs one row for each direction.
 */
using System.ComponentModel;
using DORDEBEXWCS_Communicator;
using DORDEBEXWCS_QuartzJob.DTO;
using DORDEBEXWCS_QuartzJob.Models;

namespace DORDEBEXWCS_QuartzJob
{
    public interface IDevice
    {
        string DeviceCode { get; }
        string DeviceName { get; }
        BaseCommunicator Communicator { get; }
        List<Dt_DeviceProtocol> Protocols { get; }
    }

    [Description("输送线")]
    public class CommonConveyorLine : IDevice
    {
        /// <summary>
        /// QuartzJobHostedService builds this class by reflection with exactly the argument pair
        /// (communicator, DeviceInfoDTO), so this constructor signature must stay as it is.
        /// </summary>
        public CommonConveyorLine(BaseCommunicator communicator, DeviceInfoDTO deviceInfo)
        {
            Communicator = communicator;
            DeviceCode = deviceInfo.DeviceCode;
            DeviceName = deviceInfo.DeviceName;
            Protocols = deviceInfo.ProtocolList;
        }

        public string DeviceCode { get; }
        public string DeviceName { get; }
        public BaseCommunicator Communicator { get; }
        public List<Dt_DeviceProtocol> Protocols { get; }

        /// <summary>
        /// Searches the list linearly on every call. A missing row throws, with the device code,
        /// child code and parameter name in the message, rather than returning null.
        /// </summary>
        private Dt_DeviceProtocol Protocol(string paramType, string paramName, string childCode) =>
            Protocols.FirstOrDefault(x => x.DeviceProParamType == paramType && x.DeviceProParamName == paramName && x.DeviceChildCode == childCode)
            ?? throw new Exception($"未找到设备{DeviceCode}站台{childCode}的协议参数{paramName}");

        public T GetValue<T>(string paramName, string childCode)
        {
            Dt_DeviceProtocol protocol = Protocol("ReadDeviceCommand", paramName, childCode);
            // Convert.ChangeType throws if the raw value cannot become T, so T must be a type the
            // read value converts to, such as int for a numeric read.
            return (T)Convert.ChangeType(Communicator.Read(protocol.Address, protocol.DeviceProDataType, protocol.DeviceProDataLength), typeof(T));
        }

        public void SetValue(string paramName, object value, string childCode)
        {
            Dt_DeviceProtocol protocol = Protocol("DeviceCommand", paramName, childCode);
            Communicator.Write(protocol.Address, protocol.DeviceProDataType, value, protocol.DeviceProDataLength);
        }
    }
}
