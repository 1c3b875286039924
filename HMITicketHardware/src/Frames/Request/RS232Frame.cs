/*
 * Builds the RS232 request (type 15), made of only version, type and sequence number:
 * "$0,15,<sequence>#".
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class RS232Frame : SerialFrame
    {
        public RS232Frame()
        {
            TypeOfFrame = FrameType.RS232;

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
