/*
 * Builds a register write request (type 1). Address, register and value follow the common header,
 * and an extra value may come after them.
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class SetFrame : SerialFrame
    {
        #region Properties

        private int Address { get; set; }

        private int Registry { get; set; }

        private int Value { get; set; }

        private int ExtraValue { get; set; }

        #endregion
        #region Ctor

        public SetFrame(int addr, int reg, int data, int extra = -1)
        {
            TypeOfFrame = FrameType.Set;
            Address = addr;
            Registry = reg;
            Value = data;
            ExtraValue = extra;

            SetElements();
        }

        #endregion

        #region Private Methods

        private void SetElements()
        {
            elems.Add(CommandProcessorVersion);
            elems.Add((int)TypeOfFrame);
            elems.Add(SequenceNumber);
            elems.Add(Address);
            elems.Add(Registry);
            elems.Add(Value);
            // Only values of 0 or more are sent. The default -1 and any other negative value leave
            // the frame at six elements.
            if (ExtraValue > -1)
            {
                elems.Add( ExtraValue);
            }
        }

        #endregion
    }
}
