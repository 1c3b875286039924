/*
 * Builds a locker request (type 10). The elements are the header, address, the op (0 for Write, 1
 * for Read), register and value, then an optional extra value.
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class LockerFrame : SerialFrame
    {
        /// <summary>
        /// The implicit values Write = 0 and Read = 1 are what SetElements sends, so the member
        /// order must not change.
        /// </summary>
        public enum LockerOp
        {
            Write,
            Read
        }

        #region Properties

        public LockerOp Op { get; set; }

        private int Address { get; set; }

        private int Registry { get; set; }

        private int Value { get; set; }

        private int ExtraValue { get; set; }

        #endregion

        #region Constructor
        public LockerFrame(int addr, LockerOp op, int reg, int data, int extra = -1)
        {
            Op = op;
            Address = addr;
            Registry = reg;
            Value = data;
            ExtraValue = extra;
            TypeOfFrame = FrameType.Locker;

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
            elems.Add((int)Op);
            elems.Add(Registry);
            elems.Add(Value);
            // Only the exact value -1 is omitted, so -2 would be sent. GetFrame and SetFrame
            // behave differently: they drop every negative value.
            if (ExtraValue != -1)
            {
                elems.Add(ExtraValue);
            }
        }

        #endregion
    }
}
