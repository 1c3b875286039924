/*
 * Reads a buzzer reply whose only value is field 3, parsed as an invariant-culture integer and
 * cast to ResponseType; shorter arrays keep the default.
 */
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    public class BuzzerFrameResponse : SerialFrame
    {
        public ResponseType Response { get; set; }

        public BuzzerFrameResponse(string[] splitted)
            : base(splitted)
        {
            if ((splitted is not null) && (splitted.Length >= 4))
                Response = (ResponseType)int.Parse(splitted[3], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);
        }
    }
}
