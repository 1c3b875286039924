/*
 * Builds a relay request (type 16) that carries the relay index and state, and a timeout only when
 * one above zero is given.
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class RelaysFrame : SerialFrame
    {
        #region Properties

        private int Idx { get; set; }

        private int State { get; set; }

        private int Timeout { get; set; }

        #endregion
        #region Ctors

        public RelaysFrame(int idx, int state, int timeout = 0)
        {
            TypeOfFrame = FrameType.Relays;
            Idx = idx;
            State = state;
            Timeout = timeout;
            SetElements();
        }

        #endregion

        #region Private Methods

        private void SetElements()
        {
            elems.Add(CommandProcessorVersion);
            elems.Add((int)TypeOfFrame);
            elems.Add(SequenceNumber);
            elems.Add(Idx);
            elems.Add(State);
            // A timeout of 0 (the default) or any negative value is omitted, so RelaysFrame(2, 1)
            // yields "$0,16,<sequence>,2,1#".
            if (Timeout > 0)
            {
                elems.Add(Timeout);
            }
        }

        #endregion
    }
}
