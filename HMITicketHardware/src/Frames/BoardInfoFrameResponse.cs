/*
 * Reads a board-info reply. Field 3 is parsed as an invariant-culture integer and cast to
 * ResponseType, and field 4 is kept as Message text. Missing fields leave the defaults, and a
 * non-numeric field 3 makes int.Parse throw.
 */
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    public class BoardInfoFrameResponse : SerialFrame
    {
        public ResponseType Response { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Leaves Response at its default and Message null.
        /// </summary>
        public BoardInfoFrameResponse() : base()
        { }

        public BoardInfoFrameResponse(string[] splitted)
            : base(splitted)
        {

            if ((splitted is not null) && (splitted.Length >= 4))
                Response = (ResponseType)int.Parse(splitted[3], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

            if ((splitted is not null) && (splitted.Length >= 5))
                Message = splitted[4];

        }
    }
}
