/*
 * Builds a buzzer request (type 7) whose only argument is the buzzer pattern, so Valid with
 * sequence number 3 renders as "$0,7,3,1#".
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class BuzzerFrame : SerialFrame
    {
        /// <summary>
        /// The member numbers 0 to 4 go out as the fourth element through the int cast in
        /// SetElements, so renumbering or reordering them changes what is sent.
        /// </summary>
        public enum BuzzerType
        {
            Invalid = 0,
            Valid = 1,
            Detect = 2,
            StartSession = 3,
            EndSession = 4
        };

        #region Properties

        private BuzzerType Op { get; set; }


        #endregion
        #region Constructor

        public BuzzerFrame(BuzzerType buzzer)
        {
            TypeOfFrame = FrameType.Buzzer;
            Op = buzzer;

            SetElements();
        }

        #endregion

        #region Private Methods

        private void SetElements()
        {
            elems.Add(CommandProcessorVersion);
            elems.Add((int)TypeOfFrame);
            elems.Add(SequenceNumber);
            elems.Add((int)Op);
        }

        #endregion
    }
}
