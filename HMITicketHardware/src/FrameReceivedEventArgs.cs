/*
 * Carries one received frame, already split on commas, both as the raw fields and as the typed
 * frame that SerialFrame.GetExtendedFrame builds from them.
 */
using HMITicket.Hardware.Frames;

namespace HMITicket.Hardware
{
    public class FrameReceivedEventArgs : System.EventArgs
    {
        public SerialArgsCollection MessageArgs { get; }
        public SerialFrame Frame { get; }

        public FrameReceivedEventArgs(string[] message)
        {
            this.MessageArgs = new SerialArgsCollection(message);
            Frame = SerialFrame.GetExtendedFrame(message);
        }
    }
}
