/*
 * Builds the board-info request (type 4). The base constructor assigns the next sequence number
 * before this constructor body runs, so SetElements can append version, type, sequence number and
 * op, giving "$0,4,<sequence>,<op>#".
 */
using HMITicket.Hardware.Frames;

namespace HMITicket.Hardware.Frames.Request
{
    public class BoardInfoFrame : SerialFrame
    {
        public BoardInfoFrame(int op)
        {
            this.TypeOfFrame = FrameType.BoardInfo;
            this.Op = op;
            SetElements();
        }

        #region Properties

        public int Op { get; set; }

        #endregion

        #region Private Methods

        private void SetElements()
        {
            this.elems.Add(this.CommandProcessorVersion);
            this.elems.Add((int)this.TypeOfFrame);
            this.elems.Add(this.SequenceNumber);
            this.elems.Add(this.Op);
        }

        #endregion
    }
}
