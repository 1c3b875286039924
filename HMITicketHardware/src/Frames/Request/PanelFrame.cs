/*
 * Builds a control-panel request (type 22) made of version, type, sequence number and op, with an
 * optional number of at least two digits appended.
 */
namespace HMITicket.Hardware.Frames.Request
{
    public class PanelFrame : SerialFrame
    {
        #region Propriedades

        public PanelOp Op{ get; set; }
        public string Number { get; set; }

        #endregion

        #region Construtor
        /// <summary>
        /// A call with only an op binds here, because C# prefers the overload that needs no omitted
        /// optional argument. Number stays null, so no fifth element is added.
        /// </summary>
        public PanelFrame(PanelOp op)
        {
            TypeOfFrame = FrameType.Panel;
            Op = op;
            Number = null;

            SetElements();
        }
        public PanelFrame(PanelOp op, int time = -1)
        {
            TypeOfFrame = FrameType.Panel;
            Op = op;
            // Formats with at least two digits: 5 becomes "05", and 120 stays "120".
            Number = time.ToString("00");
            SetElements();
        }


        #endregion

        #region Métodos

        private void SetElements()
        {
            elems.Add(CommandProcessorVersion);
            elems.Add((int)TypeOfFrame);
            elems.Add(SequenceNumber);
            elems.Add((int)Op);

            if (Number != null)
            {
                elems.Add(Number);
            }
        }

        #endregion
    }

}
