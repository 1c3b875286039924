using System;
using System.Collections.Generic;
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    /// <summary>
    /// One reply type shared by several get commands; each property reads whichever field its
    /// command uses.
    /// </summary>
    public class GetFrameResponse : SerialFrame
    {
        public int LockerState { get; private set; }
        public int LockerNumber { get; private set; }
        public ResponseType Response { get; private set; }
        public string Version { get; private set; }
        public int Registry { get; private set; }

        public List<int> Lockers { get; private set; }

        public GetFrameResponse(string[] splitted)
            : base(splitted)
        {
            Lockers = new List<int>();

            if ((splitted is not null) && (splitted.Length >= 4))
                Response = (ResponseType)int.Parse(splitted[3], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

            if ((splitted is not null) && (splitted.Length >= 5))
            {
                Version = splitted[4];
                // Field 4 feeds both Version and Registry, so a non-numeric version throws here.
                Registry = int.Parse(splitted[4], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);
            }
            if ((splitted is not null) && (splitted.Length >= 6))
            {
                int lockerState;
                // The TryParse here does not guard against throwing, because field 5 is parsed
                // with int.Parse again just below.
                if (int.TryParse(splitted[5], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out lockerState))
                    LockerState = lockerState;

                // Overwrites the Version taken from field 4 whenever field 5 exists.
                Version = splitted[5];
                LockerNumber = int.Parse(splitted[5], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

                // Lockers lists field 5 and every later field; each must be numeric or the
                // constructor throws.
                for (int i = 5; i < splitted?.Length; i++)
                {
                    Lockers.Add(int.Parse(splitted[i], NumberStyles.Integer, NumberFormatInfo.InvariantInfo));
                }

            }
        }
    }
}
