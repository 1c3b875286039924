/*
 * Parses a type-20 reply. After the base header parsing, position 3 is read as the ResponseType
 * and position 4 holds the hex-encoded SmartLocker bytes.
 */
using HMITicket.Hardware.Frames.Request.Modbus;
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    public class SmartLockerProtocolFrameResponse : SerialFrame
    {
        public ResponseType Response { get; set; }
        public ResponseFrame ResponseFrame { get; set; }
        public SmartLockerProtocolFrameResponse(string[] splitted) : base(splitted)
        {
            if (splitted != null && splitted.Length >= 4)
            {
                Response = (ResponseType)int.Parse(splitted[3], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat);
            }
            if(splitted != null && splitted.Length >= 5)
            {
                // ResponseFrame stays null when position 4 is absent. ConvertFrame also returns
                // null for short, undecodable or CRC-failing hex, so users of this property must
                // check it.
                ResponseFrame = ResponseFrame.ConvertFrame(splitted[4]);
            }
        }
    }
}
