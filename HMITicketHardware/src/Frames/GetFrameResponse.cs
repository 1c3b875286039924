/*
 * Reads a get reply whose meaning depends on how many fields arrive. Field 3 becomes Response,
 * field 4 fills Version and Registry, and field 5 fills LockerState and LockerNumber and sets
 * Version again. Lockers collects every numeric field from index 5 to the end. For fields
 * x,y,z,0,12,3,7,a the result is Response 0, Version "3", Registry 12, LockerState 3, LockerNumber
 * 3 and Lockers [3, 7].
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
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
            // Created before any length check, so Lockers is an empty list and never null when the
            // reply is short.
            Lockers = new List<int>();

            // Unlike the fields below, field 3 goes through int.Parse, so a non-numeric value
            // throws instead of leaving a default.
            if ((splitted is not null) && (splitted.Length >= 4))
                Response = (ResponseType)int.Parse(splitted[3], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

            if ((splitted is not null) && (splitted.Length >= 5))
            {
                Version = splitted[4];
                // Field 4 feeds both Version and Registry; a non-numeric version leaves Registry
                // at 0.
                if (int.TryParse(splitted[4], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out int registry))
                    Registry = registry;
            }
            if ((splitted is not null) && (splitted.Length >= 6))
            {
                int lockerState;
                if (int.TryParse(splitted[5], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out lockerState))
                    LockerState = lockerState;

                // With six or more fields, Version ends up holding field 5 and replaces the field
                // 4 text set above.
                Version = splitted[5];
                if (int.TryParse(splitted[5], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out int lockerNumber))
                    LockerNumber = lockerNumber;

                // Lockers lists the numeric fields from field 5 on.
                for (int i = 5; i < splitted.Length; i++)
                {
                    // Non-numeric fields are skipped rather than ending the loop, so numbers that
                    // come after a bad field still land in the list.
                    if (int.TryParse(splitted[i], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out int locker))
                        Lockers.Add(locker);
                }

            }
        }
    }
}
