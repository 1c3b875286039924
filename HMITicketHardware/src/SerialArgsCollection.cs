/*
 * Exposes the comma-split fields of one received frame for enumeration. It keeps the array as
 * given and does not copy it, so later changes to that array show through.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace HMITicket.Hardware
{
    public class SerialArgsCollection : IEnumerable<string>
    {
        string[] Message { get; set; }

        public SerialArgsCollection(string[] message)
        {
            Message = message;
        }

        /// <summary>
        /// A foreach over this class binds to this public non-generic method, so its items are
        /// typed as object. LINQ and other IEnumerable&lt;string&gt; users reach the explicit
        /// generic version below.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return Message.GetEnumerator();
        }

        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return ((IEnumerable<string>)this.Message).GetEnumerator();
        }

        public override string ToString()
        {
            var properties = this.GetType().GetProperties();

            var message = new StringBuilder();

            foreach (var item in properties)
                message.AppendFormat("{0}={1} ", item.Name, item.GetValue(this));

            return message.ToString();
        }
    }

}
