/*
 * Builds the SmartLocker door-read request. After the type-20 header from the base constructor,
 * SetElements writes header byte, 0x64, function 0x00, both address levels, the type byte and the
 * door index. It then adds the CRC low byte first and puts the hex text into the frame.
 */
using System;
using System.Linq;

namespace HMITicket.Hardware.Frames.Request.Modbus
{
    public class ReadDoorRequest : SmartLockerProtocolFrame
    {
        public byte FirstLevelAddress { get; set; }
        public byte SecondLevelAddress { get; set; }
        public LockerTypeOfFrame TOF { get; set; }
        public byte Index { get; set; }

        public ReadDoorRequest(byte firstLevelAddress, byte secondLevelAddress, byte index)
        {
            FirstLevelAddress = firstLevelAddress;
            SecondLevelAddress = secondLevelAddress;
            TOF = LockerTypeOfFrame.ReadDoor;
            Index = index;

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
            // The door index is the seventh byte, directly after the type byte, and is covered by
            // the CRC computed next.
            PayloadBytes.Add(Index);

            ushort crc = CRCCalculate(PayloadBytes.ToArray());

            PayloadBytes.Add((byte)(crc & 0xFF));
            PayloadBytes.Add((byte)((crc>>8) & 0xFF));
            Payload = ByteArrayToString(PayloadBytes.ToArray());

            elems.Add(Payload);

        }
    }
}
