/*
 * Relay replies carry nothing beyond what the base SerialFrame reads from the fields.
 */
namespace HMITicket.Hardware.Frames
{
    public class RelaysFrameResponse : SerialFrame
    {
        public RelaysFrameResponse(string[] splitted) : base(splitted)
        {
        }
    }
}
