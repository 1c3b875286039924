/*
 * Builds the buttons request (type 17), which carries only the common header of version 0, type
 * and the sequence number from the base constructor: "$0,17,<sequence>#".
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class ButtonsFrame : SerialFrame
    {
        public ButtonsFrame()
        {
            TypeOfFrame = FrameType.Buttons;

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
