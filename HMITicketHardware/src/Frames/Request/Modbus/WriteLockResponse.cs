/*
 * Wraps a checked write-lock reply. Addresses come from bytes 3 and 4, the frame type from byte 5,
 * and the raw bytes are kept.
 */
namespace HMITicket.Hardware.Frames.Request.Modbus
{
    internal class WriteLockResponse : ResponseFrame
    {
        private byte[] split;

        public WriteLockResponse(byte[] split)
        {
            this.split = split;
            FirstLevelAddress = split[3];
            SecondLevelAddress = split[4];
            TOF = (LockerTypeOfFrame)split[5];
        }
    }
}
