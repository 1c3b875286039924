/*
 * Parses a system reply: the base constructor reads the header, and position 3, when present, is
 * read as the ResponseType.
 */
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    public class SystemFrameResponse : SerialFrame
    {
        public ResponseType Response { get; set; }
        public SystemFrameResponse(string[] splitted) : base(splitted)
        {
            if (splitted != null && splitted.Length >= 4)
            {
                Response = (ResponseType)int.Parse(splitted[3], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat);
            }

        }
    }
}
