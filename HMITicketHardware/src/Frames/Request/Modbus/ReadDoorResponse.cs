/*
 * Wraps a checked door reply. Addresses and type come from bytes 3 to 5, and Status is true only
 * when byte 6 equals 0x01, so any other value reads as false.
 */
using System;

namespace HMITicket.Hardware.Frames.Request.Modbus
{
    public class ReadDoorResponse : ResponseFrame
    {
        private byte[] split;

        public ReadDoorResponse(byte[] split)
        {
            this.split = split;
            FirstLevelAddress = split[3];
            SecondLevelAddress = split[4];
            TOF = (LockerTypeOfFrame)split[5];
            Status = split[6] == 0x01;
        }

        public Boolean Status { get; }
    }
}
