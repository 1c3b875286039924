/*
 * Reads a set reply. Field 3 is parsed with the invariant culture and cast to ResponseType; fewer
 * than four fields leave the default.
 */
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    public class SetFrameResponse : SerialFrame
    {
        public ResponseType Response { get; set; }

        public SetFrameResponse(string[] splitted)
            : base(splitted)
        {
            if ((splitted is not null) && (splitted.Length >= 4))
                Response = (ResponseType)int.Parse(splitted[3], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);
        }
    }
}
