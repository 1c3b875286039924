/*
 * Builds a register read request (type 2). After the common header come address, register and
 * value, then an extra value only when it is 0 or more.
 */
using System;

namespace HMITicket.Hardware.Frames.Request
{
    public class GetFrame : SerialFrame
    {
        /// <summary>
        /// The constructor takes the register as a plain int, so these enum values need an int cast
        /// to be passed in.
        /// </summary>
        public enum GetReg
        {
            Version = 8,
            LockerNumber = 9,
            Lockers = 10,
            SerialNumber = 11
        }

        public enum LockerReg
        {
            GreenLed = 0,
            RedLed = 1,
            Lock = 2,
            Reed = 3,
            LockTimeout = 4,
            FWVersion = 8,
            BlueLed = 9,
            LockAuto = 10,
            Temperature = 11,
            Rescan = 12,
            RegTest = 0x99
        }

        #region Properties

        private int Address { get; set; }

        private int Registry { get; set; }

        private int Value { get; set; }

        private int ExtraValue { get; set; }

        #endregion

        #region Ctor

        public GetFrame(int addr, int reg, int value, int extraValue = -1)
        {
            TypeOfFrame = FrameType.Get;
            Address = addr;
            Registry = reg;
            Value = value;
            ExtraValue = extraValue;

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

            // Zero is sent, while the default -1 and any other negative number are left out.
            // LockerFrame tests != -1 instead, so the two frames treat -2 differently.
            if (ExtraValue > -1)
            {
                elems.Add(ExtraValue);
            }
        }

        #endregion
    }
}
