/*
 * Builds the cached SmartLocker request (type 21), which consists of only version, type and
 * sequence number.
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class SmartLockerCachedFrame : SerialFrame
    {
        public SmartLockerCachedFrame()
        {
            TypeOfFrame = FrameType.SmartLockerCached;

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
