/*
 * Turns the serial character stream into frames. Each DataReceived chunk is scanned one character
 * at a time; text between '$' and '#' is split on commas and raised through FrameReceived, and
 * text outside frames is passed line by line to Locker.Utils.Debug.Extra. The builders and the
 * in-frame flag live in fields, so a frame cut across two chunks, such as "$1,2," and then "3#",
 * still arrives whole as the fields 1, 2 and 3. Start and Stop only attach and detach the handler,
 * and SerialPort raises DataReceived on a secondary thread, so FrameReceived handlers run there.
 */
using HMITicket.Hardware.Frames;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;

namespace HMITicket.Hardware
{
    public class SerialReader
    {
        /// <summary>
        /// Characters of the frame now being received, without the '$' and '#'.
        /// </summary>
        private StringBuilder _currentFrame = new StringBuilder();
        /// <summary>
        /// Characters seen outside any frame, flushed at each CR or LF.
        /// </summary>
        private StringBuilder _extraFrame = new StringBuilder();

        public delegate void FrameReceivedEventHandler(object source, FrameReceivedEventArgs args);

        public event FrameReceivedEventHandler FrameReceived;
        /// <summary>
        /// True from a '$' until the next '#'; it decides which builder gets the next character.
        /// </summary>
        private bool _receivedInitiator;
        private SerialPort port;
        private ILogger<SerialReader> _logger;

        public SerialReader(SerialPort port)
        {
            using var factory = LoggerFactory.Create(builder => builder.AddConsole());
            _logger = factory.CreateLogger<SerialReader>();
            this.port = port;
        }
        public void Stop()
        {
            _logger.LogInformation("SerialReader stopped!");
            // Removes one subscription, so each Start needs its own Stop.
            this.port.DataReceived -= ReceivedData;
        }
        public void Start()
        {
            _logger.LogInformation("SerialReader started!");
            this.port.DataReceived += ReceivedData;
        }

        void ReceivedData(object sender, SerialDataReceivedEventArgs e)
        {
            // ReadExisting returns whatever has arrived, which may hold part of a frame, several
            // frames or none.
            var text = ((SerialPort)sender).ReadExisting();

            for (int i = 0; i < text.Length; i++)
            {
                char data = text[i];

                if (this._receivedInitiator)
                {
                    // Inside a frame only '#' is special: a '$' or a line break is kept as frame
                    // text.
                    if (data == '#')
                    {
                        this._receivedInitiator = false;

                        _logger.LogInformation("Received: " + _currentFrame.ToString());

                        // Handlers run synchronously, before the next character is scanned. An
                        // empty frame "$#" gives a single empty field.
                        FrameReceived?.Invoke(
                            this,
                            new FrameReceivedEventArgs(
                                _currentFrame.ToString().Split(',')
                            )
                        );

                        // Cleared only after the handlers return, ready for the next '$'.
                        this._currentFrame.Clear();
                    }
                    else
                    {
                        this._currentFrame.Append(data);
                    }
                }
                else if (data == '$')
                {
                    this._receivedInitiator = true;
                }
                else
                {
                    // Outside frames a '#' is only debug text, and CR or LF ends the current debug
                    // line; an empty line makes no call.
                    if (data == '\r' || data == '\n')
                    {
                        if (_extraFrame.Length > 0)
                        {
                            Locker.Utils.Debug.Extra(GetType().Name, _extraFrame.ToString());
                            this._extraFrame.Clear();
                        }

                    }
                    else
                    {
                        this._extraFrame.Append(data);
                    }
                }
            }
        }

    }
}
