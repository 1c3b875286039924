/*
 * Builds the SmartLocker write-lock request. After the type-20 header, SetElements writes header
 * byte, 0x64, function 0x00, both address levels, the type byte, and then index, lock type and
 * timeout. It ends with the CRC low byte then high byte, and the whole list is hex-encoded into
 * Payload as the frame's fourth element.
 */
using System;
using System.Linq;

namespace HMITicket.Hardware.Frames.Request.Modbus
{
    public class WriteLockRequest : SmartLockerProtocolFrame
    {
        public byte FirstLevelAddress { get; set; }
        public byte SecondLevelAddress { get; set; }
        public LockerTypeOfFrame TOF { get; set; } 
        public byte Index { get; set; }
        public LockType LockType { get; set; }
        public byte Timeout { get; set; }

        public WriteLockRequest(byte firstLevelAddress, byte secondLevelAddress, byte index, LockType lockType, byte timeout)
        {
            FirstLevelAddress = firstLevelAddress;
            SecondLevelAddress = secondLevelAddress;
            TOF = LockerTypeOfFrame.WriteLock;
            Index = index;
            LockType = lockType;
            Timeout = timeout;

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
            // Index, lock type and timeout follow the type byte and are all included in the CRC.
            // LockType is cast to byte, so only its low eight bits are sent.
            PayloadBytes.Add(Index);
            PayloadBytes.Add((byte)LockType);
            PayloadBytes.Add(Timeout);

            // SetElements is public but must run only once, from the constructor. Another call
            // would append a second set of bytes and a second payload element.
            ushort crc = CRCCalculate(PayloadBytes.ToArray());

            PayloadBytes.Add((byte)(crc & 0xFF));
            PayloadBytes.Add((byte)((crc >> 8) & 0xFF));
            Payload = ByteArrayToString(PayloadBytes.ToArray());

            elems.Add(Payload);
        }
    }
}
