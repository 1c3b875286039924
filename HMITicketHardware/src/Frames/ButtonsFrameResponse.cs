/*
 * Reads a button event. ID comes from field 3 and Status from field 4, both parsed as
 * invariant-culture integers, so five fields ending in "2","1" give ID 2 and Status 1. Absent
 * fields leave 0.
 */
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    public class ButtonsFrameResponse : SerialFrame
    {
        public int ID { get; }
        public int Status { get; }

        public ButtonsFrameResponse(string[] splitted)
            : base(splitted)
        {
            // Length > 3 means field 3 exists, which is the same test as the >= 4 used by the
            // other frames; non-numeric text throws.
            if ((splitted is not null) && (splitted.Length > 3))
                ID = int.Parse(splitted[3], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

            if ((splitted is not null) && (splitted.Length > 4))
                Status = int.Parse(splitted[4], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);
        }
    }
}
