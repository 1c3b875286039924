/*
 * Holds three firmware details as strings that only this assembly can set, and renders them for
 * logs as space-separated Name=Value pairs.
 */
using System.Text;

namespace HMITicket.Hardware
{
    public class DeviceInfo
    {
        public DeviceInfo()
        {
        }

        public string FWVersion { get; internal set; }
        public string CompileTime { get; internal set; }
        public string CompilerVersion { get; internal set; }

        public override string ToString()
        {
            // Reflection picks up any public property added later without changes here; a property
            // never set prints as "Name=" with nothing after it.
            var properties = this.GetType().GetProperties();

            var message = new StringBuilder();

            foreach (var item in properties)
                message.AppendFormat("{0}={1} ", item.Name, item.GetValue(this));

            return message.ToString();
        }

    }

}
