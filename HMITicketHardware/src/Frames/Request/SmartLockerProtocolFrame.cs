/*
 * Carries binary SmartLocker requests inside a serial frame of type 20. The constructor adds the
 * common header to elems and starts an empty PayloadBytes list; subclasses then append their
 * bytes, a CRC from CRCCalculate, and the uppercase hex from ByteArrayToString as the fourth
 * element. StringToByteArray reverses the hex encoding, and ResponseFrame uses it with
 * CRCCalculate to check replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace HMITicket.Hardware.Frames.Request
{
    public class SmartLockerProtocolFrame : SerialFrame
    {
        public string Payload { get; set; }
        public List<byte> PayloadBytes { get; set; }

        public SmartLockerProtocolFrame()
        {
            TypeOfFrame = FrameType.SmartLockerProtocol;
            PayloadBytes = new List<byte>();
            SetElements();
        }

        #region Private Methods

        /// <summary>
        /// This is the Modbus CRC-16. It starts at 0xFFFF and XORs in each byte, then shifts right
        /// eight times, XORing 0xA001 whenever the bit shifted out was 1. An empty array returns
        /// 0xFFFF. Senders and ResponseFrame place the result low byte first.
        /// </summary>
        public static ushort CRCCalculate(Byte[] array)
        {
            ushort crc = 0xFFFF;
            foreach (var a in array)
            {
                crc ^= a;

                for (int i = 0; i < 8; ++i)
                {
                    if ((crc & 1) == 0)
                    {
                        crc >>= 1;
                    }
                    else
                    {
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    }
                }
            }
            return crc;
        }


        /// <summary>
        /// Writes two uppercase hex digits per byte with no separator, so {0x0A, 0xFF} becomes
        /// "0AFF".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            var hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:X2}", b);
            
            return hex.ToString();
        }

        private void SetElements()
        {
            elems.Add(CommandProcessorVersion);
            elems.Add((int)TypeOfFrame);
            elems.Add(SequenceNumber);
        }

        /// <summary>
        /// Reads the trimmed text two characters at a time as hex bytes, so "0AFF" gives {0x0A,
        /// 0xFF}. Null or blank text gives an empty array. An odd length or a non-hex pair makes
        /// Substring or Convert throw; the error is logged and an empty array is returned rather
        /// than a partial one.
        /// </summary>
        public static Byte[] StringToByteArray(String hex)
        {
            var newHex = hex?.Trim();
            if (string.IsNullOrEmpty(newHex))
            {
                return Array.Empty<byte>();
            }

            try
            {
                return Enumerable.Range(0, newHex.Length)
                 .Where(x => x % 2 == 0)
                 .Select(x => Convert.ToByte(newHex.Substring(x, 2), 16))
                .ToArray();
            }
            catch(Exception)
            {
                Console.WriteLine("Error on String: " + newHex);
                return Array.Empty<byte>();
            }
           
 
        }

        #endregion
    }


}
