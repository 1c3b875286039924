/*
 * Builds the DIP-switch request (type 19), made of only version, type and sequence number:
 * "$0,19,<sequence>#".
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class DipSwitchesFrame : SerialFrame
    {
        public DipSwitchesFrame()
        {
            TypeOfFrame = FrameType.DipSwitches;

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
