/*
 * Builds the SmartLocker hardware-version request with the same six-byte layout as the firmware
 * request, differing only in the type byte. It is followed by a CRC and hex-encoded into Payload,
 * which becomes the frame's fourth element.
 */
using System.Linq;

namespace HMITicket.Hardware.Frames.Request.Modbus
{
    public class GetHardwareVersionRequest : SmartLockerProtocolFrame
    {
        public byte FirstLevelAddress { get; set; }
        public byte SecondLevelAddress { get; set; }
        public LockerTypeOfFrame TOF { get; set; }
  
        public GetHardwareVersionRequest(byte firstLevelAddress, byte secondLevelAddress)
        {
            FirstLevelAddress = firstLevelAddress;
            SecondLevelAddress = secondLevelAddress;
            TOF = LockerTypeOfFrame.GetHardwareVersion;

            SetElements();
        }

        /// <summary>
        /// SetElements must run only once, from the constructor. A second call would append more
        /// bytes to PayloadBytes and a second payload element to elems.
        /// </summary>
        public void SetElements()
        {
            PayloadBytes.Add(FirstLevelAddress);  //FrameHeader
            PayloadBytes.Add(0x64); //Always 0x64 to SmartLocker
            PayloadBytes.Add(0x00); //ModBusFunction
            PayloadBytes.Add(FirstLevelAddress);
            PayloadBytes.Add(SecondLevelAddress);
            PayloadBytes.Add((byte)TOF); //TypeOfFrame 

            ushort crc = CRCCalculate(PayloadBytes.ToArray());

            PayloadBytes.Add((byte)(crc & 0xFF));
            PayloadBytes.Add((byte)((crc >> 8) & 0xFF));
            Payload = ByteArrayToString(PayloadBytes.ToArray());

            elems.Add(Payload);

        }
    }
}
