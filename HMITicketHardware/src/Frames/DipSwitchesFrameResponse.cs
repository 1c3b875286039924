/*
 * Reads a dip-switch report with the same layout as the button frame: ID comes from field 3 and
 * Status from field 4, both as invariant-culture integers. Absent fields leave 0, and a
 * non-numeric one makes int.Parse throw.
 */
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    public class DipSwitchesFrameResponse : SerialFrame
    {
        public int ID { get; }
        public int Status { get; }

        public DipSwitchesFrameResponse(string[] splitted)
            : base(splitted)
        {
            if ((splitted is not null) && (splitted.Length > 3))
                ID = int.Parse(splitted[3], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

            if ((splitted is not null) && (splitted.Length > 4))
                Status = int.Parse(splitted[4], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);
        }
    }
}
