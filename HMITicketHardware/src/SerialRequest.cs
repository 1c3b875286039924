/*
 * Pairs one outgoing message with its priority; SerialSender sends lower numbers first, and both
 * values are fixed once constructed.
 */
namespace HMITicket.Hardware
{
    public class SerialRequest
    {

        public SerialRequest(string message, int priority)
        {
            this.Message = message;
            this.Priority = priority;
        }

        public string Message { get; private set; }
        public int Priority { get; private set; }
    }
}
