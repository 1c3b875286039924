/*
 * Cached smart-locker replies carry nothing beyond what the base SerialFrame reads from the
 * fields.
 */
namespace HMITicket.Hardware.Frames
{
    public class SmartLockerCachedFrameResponse : SerialFrame
    {
        public SmartLockerCachedFrameResponse(string[] splitted) : base(splitted)
        {
        }
    }
}
