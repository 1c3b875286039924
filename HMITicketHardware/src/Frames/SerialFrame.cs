/*
 * Defines the comma-separated serial frame used by the request and response classes. A frame is an
 * ordered elems list that GetFrame renders as "$e1,e2,...#". Request subclasses use the
 * parameterless constructor, which takes the next number from a static counter, and then append
 * their own fields to elems. Received field arrays go through ConvertFrame and GetExtendedFrame,
 * which reorder them and pick a response class by the numeric type at position 1. The chosen class
 * then parses the array with the string-array constructor. elems is filled once during
 * construction, so later property changes do not alter what GetFrame emits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace HMITicket.Hardware.Frames
{
    public class SerialFrame
    {


        /// <summary>
        /// These numbers travel at position 1 of each frame and drive the switch in
        /// GetExtendedFrame, so changing one affects both sending and parsing.
        /// </summary>
        public enum FrameType
        {
            CommandProcessor = 0,   //3.1
            Set = 1,                //3.4
            Get = 2,                //3.4
            BoardInfo = 4,          //3.7
            System = 5,             //3.6
            Buzzer = 7,             //3.3
            Locker = 10,            //3.5
            RS485 = 11,             //3.10
            RS232 = 15,             //3.11
            Relays = 16,            //3.8
            Buttons = 17,           //3.9
            DipSwitches = 19,       //3.12
            SmartLockerProtocol = 20, // No Doc v1C - v30
            SmartLockerCached = 21, // Versão cacheada no Protocol Converter
            Panel = 22, // Comandos para o Painel de Controle
            DIN = 23, // Comandos para as saídas/entradas digitais
            AsyncEventHex = 99,     // Pedidos assícronos vindos do device (3.13) Convertido de hex para char
            AsyncEvent = 100,       // Pedidos assícronos vindos do device (3.13) Original para comandos do painel
        }

        /// <summary>
        /// Result codes parsed from position 3 of replies. An unlisted number still casts without
        /// error and simply matches no member.
        /// </summary>
        public enum ResponseType
        {
            OperationSucceed = 0x0,
            LoginSuccess = 0x2,
            LoginFail = 0x3,
            NotAuth = 0xD,
            CommandError = 0xF1,
            CommandBusy = 0xF0,
            Timeout = 0xFF0
        }

        private static int SN { get; set; }

        /// <summary>
        /// Returns the counter and then increments it, reducing the returned value modulo 65536. A
        /// counter of 65536 therefore yields 0 and 65537 yields 1, while the counter itself keeps
        /// growing.
        /// </summary>
        public static int GetSN()
        {
            var ret = SN;
            SN++;

            return ret % 65536;
        }

        public int CommandProcessorVersion { get; set; }
        public FrameType TypeOfFrame { get; set; }
        public int SequenceNumber { get; set; }
        public SerialArgsCollection Args { get; set; }

        /// <summary>
        /// These are the values GetFrame joins with commas. The list is internal so each subclass's
        /// SetElements, called from its constructor, can append to it.
        /// </summary>
        internal List<object> elems = new List<object>();

        #region Constructors

        /// <summary>
        /// Parses a frame that is already split into fields. Positions 0, 1 and 2 become version,
        /// frame type and sequence number using invariant-culture int parsing, which throws on
        /// non-numeric text. With fewer than three fields those stay 0 and Args stays null. This
        /// constructor does not chain to the parameterless one, so parsing a frame never consumes a
        /// sequence number.
        /// </summary>
        public SerialFrame(string[] splitted)
        {
            if (splitted != null && splitted.Length >= 3)
            {
                CommandProcessorVersion = int.Parse(splitted[0], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat);
                TypeOfFrame = (FrameType)int.Parse(splitted[1], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat);
                SequenceNumber = int.Parse(splitted[2], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat);
                Args = new SerialArgsCollection(splitted);
            }
            // Copies the parsed arguments into elems so GetFrame can re-emit the received frame.
            // This runs before the body of any subclass that calls base(splitted).
            SetElements();
        }

        /// <summary>
        /// Runs before each request subclass's constructor body, so SequenceNumber is already set
        /// when their SetElements reads it. The version is fixed at 0 here.
        /// </summary>
        public SerialFrame()
        {
            this.SequenceNumber = GetSN();
            this.CommandProcessorVersion = 0;
        }

        #endregion

        #region Private Methods

        private void SetElements()
        {
            if (Args == null)
                return;

            foreach (object arg in Args)
            {
                elems.Add(arg);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Turns each pair of hex digits into one character code, so "4142" becomes "AB". An odd
        /// length, a non-hex pair or null throws inside the loop; the message is logged and an
        /// empty string is returned instead of a partial result.
        /// </summary>
        public static string ConvertHex(string hexString)
        {
            try
            {
                string frame = string.Empty;
                for (int i = 0; i < hexString.Length; i += 2)
                {
                    char character = Convert.ToChar(Convert.ToUInt32(hexString.Substring(i, 2), 16));
                    frame += character;
                }
                return frame;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return string.Empty;
        }


        /// <summary>
        /// Rearranges an incoming field array into the layout the parsing constructor expects. The
        /// frame type moves from position 3 to position 1, position 3 becomes "0", positions 0 and
        /// 2 stay, and the value at position 1 is not carried over. At least four fields are
        /// needed; null returns null.
        /// </summary>
        public static SerialFrame ConvertFrame(string[] args)
        {
            if (args != null)
            {
                string[] frame = new string[args.Length];

                frame[0] = args[0];
                frame[1] = args[3];
                frame[2] = args[2];
                frame[3] = "0";
                // For RS232 frames (type 15), position 4 is kept and every later field is
                // hex-decoded with ConvertHex, so "4142" arrives as "AB". Other types copy
                // position 4 onward unchanged.
                if (frame[1].Trim().Equals(((int)FrameType.RS232).ToString()))
                {
                    frame[4] = args[4];
                    for (int i = 5; i < args.Length; i++)
                    {
                        frame[i] = ConvertHex(args[i]);
                    }
                }
                else
                {
                    for (int i = 4; i < args.Length; i++)
                        frame[i] = args[i];
                }
                return GetExtendedFrame(frame);
            }
            return null;
        }

        /// <summary>
        /// Chooses the response class from the numeric type at position 1 and passes each class the
        /// whole array. Null or fewer than two fields gives null, and non-numeric text throws.
        /// </summary>
        public static SerialFrame GetExtendedFrame(string[] args)
        {
            if (args != null && args.Length >= 2)
            {
                FrameType type = (FrameType)int.Parse(args[1], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat);

                switch (type)
                {
                    case FrameType.CommandProcessor: return new Response.CommandProcessorFrameResponse(args);
                    case FrameType.Set: return new SetFrameResponse(args);
                    case FrameType.Get: return new GetFrameResponse(args);
                    case FrameType.BoardInfo: return new BoardInfoFrameResponse(args);
                    case FrameType.System: return new SystemFrameResponse(args);
                    case FrameType.Buzzer: return new BuzzerFrameResponse(args);
                    case FrameType.Locker: return new LockerFrameResponse(args);
                    case FrameType.RS485: return new RS485FrameResponse(args);
                    case FrameType.RS232: return new RS232FrameResponse(args);
                    case FrameType.Relays: return new RelaysFrameResponse(args);
                    case FrameType.Buttons: return new ButtonsFrameResponse(args);
                    case FrameType.DipSwitches: return new DipSwitchesFrameResponse(args);
                    case FrameType.SmartLockerProtocol: return new SmartLockerProtocolFrameResponse(args);
                    case FrameType.SmartLockerCached: return new SmartLockerCachedFrameResponse(args);
                    case FrameType.Panel: return new PanelFrameResponse(args);
                    case FrameType.DIN: return new DINFrameResponse(args);
                    case FrameType.AsyncEventHex: return new AsyncEventHexFrameResponse(args);
                    case FrameType.AsyncEvent: return new AsyncEventFrameResponse(args);
                    // Any number outside the listed types falls back to a plain SerialFrame
                    // holding only the common header and Args.
                    default: return new SerialFrame(args);
                }
            }
            return null;
        }

        /// <summary>
        /// Lists each public property of the runtime type as Name=Value separated by spaces, with a
        /// trailing space. For subclasses this includes their own public properties, such as Op or
        /// Payload.
        /// </summary>
        public override string ToString()
        {
            PropertyInfo[] pis = this.GetType().GetProperties();
            var resultBuilder = new StringBuilder();

            foreach (PropertyInfo info in pis)
            {
                resultBuilder.AppendFormat("{0}={1} ", info.Name, info.GetValue(this));
            }

            return resultBuilder.ToString();
        }

        /// <summary>
        /// Wraps elems in "$" and "#" with commas between them; a buzzer frame with sequence number
        /// 3 and op Valid gives "$0,7,3,1#".
        /// </summary>
        public string GetFrame()
        {
            var builder = new StringBuilder();

            builder.Append("$");
            foreach (object elem in elems)
            {
                builder.Append(elem);
                builder.Append(",");
            }

            // Drops the last character, which is the trailing comma whenever at least one element
            // was written.
            if (builder.Length > 0)
                builder.Remove(builder.Length - 1, 1);

            builder.Append("#");
            return builder.ToString();
        }

        #endregion
    }
}
