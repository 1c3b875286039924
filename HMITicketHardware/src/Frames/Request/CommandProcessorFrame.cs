/*
 * Builds the command-processor request (type 0), which holds just version, type and the sequence
 * number taken from the shared counter.
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class CommandProcessorFrame : SerialFrame
    {
        public CommandProcessorFrame()
        {
            TypeOfFrame = FrameType.CommandProcessor;

            SetElements();
        }

        #region Private Methods

        private void SetElements()
        {
            elems.Add(CommandProcessorVersion);
            elems.Add((int)TypeOfFrame);
            elems.Add(SequenceNumber);
        }

        #endregion
    }
}
