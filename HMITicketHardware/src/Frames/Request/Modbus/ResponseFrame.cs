/*
 * Turns a hex-encoded SmartLocker reply into a typed response. The text becomes bytes, the
 * trailing two-byte CRC is checked, and byte 5 selects the class to build. Every result reads
 * addresses from bytes 3 and 4 and the type from byte 5, matching the order the request classes
 * write.
 */
using System;
using System.Linq;

namespace HMITicket.Hardware.Frames.Request.Modbus
{
    public class ResponseFrame
    {
        public byte FirstLevelAddress { get; set; }
        public byte SecondLevelAddress { get; set; }
        public LockerTypeOfFrame TOF { get; set; }

        /// <summary>
        /// Returns null when the hex has fewer than six bytes or the CRC fails.
        /// </summary>
        public static ResponseFrame ConvertFrame(string frame)
        {
            Console.WriteLine("Converting frame " + frame?.Trim());
            byte[] receivedFrame = SmartLockerProtocolFrame.StringToByteArray(frame);
            if(receivedFrame.Length < 6)
            {
                Console.WriteLine(string.Format("Frame only has {0} elements", receivedFrame.Length));
                return null;
            }

            // The CRC arrives low byte first, so trailing bytes 0x34, 0x12 give 0x1234.
            ushort receivedCRC = (ushort)((receivedFrame[receivedFrame.Length - 1] << 8) + receivedFrame[receivedFrame.Length - 2]);

            // The CRC is computed over everything before its own two bytes; any mismatch returns
            // null.
            ushort calculatedCRC = SmartLockerProtocolFrame.CRCCalculate(receivedFrame.Take(receivedFrame.Length - 2).ToArray());

            if(calculatedCRC != receivedCRC)
            {
                return null;
            }
            switch ((LockerTypeOfFrame)receivedFrame[5])
            {
                case LockerTypeOfFrame.GetHardwareVersion:
                    return new GetHardwareResponse(receivedFrame);
                case LockerTypeOfFrame.GetFirmwareVersion:
                    return new GetFirmwareResponse(receivedFrame);
                case LockerTypeOfFrame.ReadDoor:
                    // A door reply needs byte 6 for its status, so a frame that passes the CRC
                    // check but is shorter than seven bytes still yields null.
                    return receivedFrame.Length < 7 ? null : new ReadDoorResponse(receivedFrame);
                case LockerTypeOfFrame.WriteLock:
                    return new WriteLockResponse(receivedFrame);
                default:
                    // Unrecognised type bytes still produce a plain ResponseFrame with the
                    // addresses and the raw type.
                    return new ResponseFrame() { FirstLevelAddress = receivedFrame[3], SecondLevelAddress = receivedFrame[4], TOF = (LockerTypeOfFrame)receivedFrame[5] };
            }
        }
    }
}
