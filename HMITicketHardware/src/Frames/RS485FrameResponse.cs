/*
 * Reads an RS485 reply. Field 3 is an invariant-culture integer cast to ResponseType; a short
 * array keeps the default, and non-numeric text throws.
 */
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    public class RS485FrameResponse : SerialFrame
    {
        public ResponseType Response { get; set; }

        public RS485FrameResponse(string[] splitted)
            : base(splitted)
        {
            if ((splitted is not null) && (splitted.Length >= 4))
                Response = (ResponseType)int.Parse(splitted[3], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);
        }
    }
}
