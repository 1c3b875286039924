/*
 * Builds the RS485 request (type 11), made of only version, type and sequence number:
 * "$0,11,<sequence>#".
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class RS485Frame : SerialFrame
    {
        public RS485Frame()
        {
            TypeOfFrame = FrameType.RS485;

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
