using System.IO.Ports;
using HMITicket.Hardware;
using HMITicket.Hardware.Frames.Request;

namespace Locker.Hardware
{
    /// <summary>
    /// Opens the board's serial port and hands its card and input events on; relays are driven
    /// through request frames.
    /// </summary>
    public class HardwareManager
    {
        public event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public event EventHandler<DINReceivedEventArgs> DINReceived;

        private readonly CommandProcessor _processor;

        public HardwareManager(string serialPort)
        {
            SerialPort port = new(serialPort, 115200);
            port.Open();

            _processor = new CommandProcessor(port);
            // CommandProcessor raises its events without a null check, so all three are
            // subscribed before the reader starts.
            _processor.TokenReceived += (sender, e) => TokenReceived?.Invoke(this, e);
            _processor.DINReceived += (sender, e) => DINReceived?.Invoke(this, e);
            _processor.DoorStatusReceived += (sender, e) => Locker.Utils.Debug.Log(GetType().Name, "Door status: " + e.DoorStatus);
            _processor.StartReader();
        }

        public Task RequestRelay(int idx, int status, int timeout)
        {
            return _processor.SendFrame(new RelaysFrame(idx, status, timeout));
        }
    }
}
