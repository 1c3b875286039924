/*
 * The base reads the shared fields, and InnerFrame is a second frame converted from the same
 * fields.
 */
namespace HMITicket.Hardware.Frames
{
    public class AsyncEventHexFrameResponse : SerialFrame
    {
        public SerialFrame InnerFrame { get; }
        public AsyncEventHexFrameResponse(string[] splitted) : base(splitted)
        {
            InnerFrame = SerialFrame.ConvertFrame(splitted);
        }
    }
}
