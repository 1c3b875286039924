/*
 * Builds the SmartLocker firmware-version request. The base constructor has already added the
 * type-20 header, and SetElements then writes header byte, 0x64, function 0x00, both address
 * levels and the frame type. It closes with the CRC and adds the hex text of all bytes as the
 * fourth element.
 */
using System.Linq;

namespace HMITicket.Hardware.Frames.Request.Modbus
{
    public class GetFirmwareVersionRequest : SmartLockerProtocolFrame
    {
        public byte FirstLevelAddress { get; set; }
        public byte SecondLevelAddress { get; set; }
        public LockerTypeOfFrame TOF { get; set; }

        public GetFirmwareVersionRequest(byte firstLevelAddress, byte secondLevelAddress)
        {
            FirstLevelAddress = firstLevelAddress;
            SecondLevelAddress = secondLevelAddress;
            TOF = LockerTypeOfFrame.GetFirmwareVersion;

            SetElements();
        }

        public void SetElements()
        {
            PayloadBytes.Add(FirstLevelAddress);  //FrameHeader
            PayloadBytes.Add(0x64); //Always 0x64 to SmartLocker
            PayloadBytes.Add(0x00); //ModBusFunction
            PayloadBytes.Add(FirstLevelAddress);
            PayloadBytes.Add(SecondLevelAddress);
            PayloadBytes.Add((byte)TOF); //TypeOfFrame 

            // The CRC covers the six bytes added so far and is appended low byte first, so a CRC
            // of 0x1234 adds 0x34 and then 0x12.
            ushort crc = CRCCalculate(PayloadBytes.ToArray());

            PayloadBytes.Add((byte)(crc & 0xFF));
            PayloadBytes.Add((byte)((crc >> 8) & 0xFF));
            Payload = ByteArrayToString(PayloadBytes.ToArray());

            elems.Add(Payload);

        }
    }
}
