/*
 * Reads a card event. Field 4 selects the TokenOrigin, and field 5 is the card ID with Unicode
 * control and format characters stripped. Fewer than five fields leave both unset.
 */
using System;
using System.Text.RegularExpressions;

namespace HMITicket.Hardware.Frames
{
    public class RS232FrameResponse : SerialFrame
    {
        public TokenOrigin Origin { get; private set; }
        public string CardID { get; private set; }

        public RS232FrameResponse(string[] splitted)
            : base(splitted)
        {
            if ((splitted is not null) && (splitted.Length >= 5))
            {
                // This int.Parse uses the current culture, unlike the invariant parsing in the
                // other frames.
                Origin = (TokenOrigin)int.Parse(splitted[4]);
                if (splitted.Length >= 6)
                    CardID = Regex.Replace(splitted[5], @"\p{C}+", string.Empty);
            }
        }
    }
}
