/*
 * The base reads the shared fields, and InnerFrame is a second frame converted from the same
 * fields.
 */
namespace HMITicket.Hardware.Frames
{
    public class AsyncEventFrameResponse : SerialFrame
    {
        public SerialFrame InnerFrame { get; }
        public AsyncEventFrameResponse(string[] splitted) : base(splitted)
        {
            InnerFrame = SerialFrame.ConvertFrame(splitted);
        }
    }
}
