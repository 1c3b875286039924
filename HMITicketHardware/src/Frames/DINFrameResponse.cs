/*
 * Reads a digital-input event whose values sit one field later than in the button frame. Field 4
 * is cast to DINOrigin and field 5 becomes Status, so six fields ending in "2","1" give ID
 * (DINOrigin)2 and Status 1.
 */
using System;
using System.Globalization;

namespace HMITicket.Hardware.Frames
{
    public class DINFrameResponse : SerialFrame
    {
        public DINOrigin ID { get; }
        public int Status { get; }
        public DINFrameResponse(string[] splitted)
            : base(splitted)
        {
            // Before parsing, echoes every field with its index to the console, for example
            // "Splitted[4] 2".
            for (int i = 0; i < splitted.Length; i++)
            {

                Console.WriteLine(string.Format("Splitted[{0}] {1}", i, splitted[i]));

            }

            if ((splitted is not null) && (splitted.Length >= 5))
                ID = (DINOrigin)int.Parse(splitted[4], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

            if ((splitted is not null) && (splitted.Length >= 6))
                Status = int.Parse(splitted[5], NumberStyles.Integer, NumberFormatInfo.InvariantInfo);
        }
    }
}
