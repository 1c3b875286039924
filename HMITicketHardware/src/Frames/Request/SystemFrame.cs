/*
 * Builds a system request (type 5) made of the header and op, plus a time element only when a
 * value of 0 or more was given.
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class SystemFrame : SerialFrame
    {
        public int Op { get; set; }
        public int Time { get; set; }

        public SystemFrame(int op)
        {
            TypeOfFrame = FrameType.System;
            Op = op;
            Time = -1;

            SetElements();
        }

        /// <summary>
        /// A call with only an op binds to the one-parameter constructor. Here a time of 0 is still
        /// sent, because SetElements tests Time &gt; -1, while any negative value is left out.
        /// </summary>
        public SystemFrame(int op, int time = -1)
        {
            TypeOfFrame = FrameType.System;
            Op = op;
            Time = time;

            SetElements();
        }

        #region Private Methods

        private void SetElements()
        {
            elems.Add(CommandProcessorVersion);
            elems.Add((int)TypeOfFrame);
            elems.Add(SequenceNumber);
            elems.Add(Op);

            if(Time > -1)
            {
                elems.Add(Time);
            }
        }

        #endregion
    }
}
