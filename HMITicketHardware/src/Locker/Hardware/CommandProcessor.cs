/*
 * Bridges a serial port to request/reply calls and to events. The reader delivers each frame to
 * Reader_FrameReceived, which queues a frame that matches the pending request's sequence number
 * and type and releases the semaphore to wake SendFrame. Async event wrappers that do not match
 * are unwrapped and passed to ProcessFrame, which raises TokenReceived, DINReceived or
 * DoorStatusReceived. The reader callback and SendFrame share waitingFrame, queue and _pool.
 * StartReader must run before any frame can reach the handler.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using HMITicket.Hardware;
using HMITicket.Hardware.Frames;
using HMITicket.Hardware.Frames.Request.Modbus;
using Microsoft.Extensions.Logging;

namespace Locker.Hardware
{

    public class CommandProcessor
    {
        public delegate void EventHandler(object source, TokenReceivedEventArgs args);
        public event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public event EventHandler<DoorReceivedEventArgs> DoorStatusReceived;
        public event EventHandler<DINReceivedEventArgs> DINReceived;

        /// <summary>
        /// Holds replies that matched waitingFrame. The reader callback fills it and SendFrame
        /// drains it.
        /// </summary>
        private Queue<SerialFrame> queue = new Queue<SerialFrame>();

        private SerialReader _reader;
        private SerialSender _sender;
        private SerialPort port;
        /// <summary>
        /// The request SendFrame is waiting on. Incoming frames are matched against its
        /// SequenceNumber and TypeOfFrame.
        /// </summary>
        private SerialFrame waitingFrame;
        /// <summary>
        /// Starts at zero, so each matched reply wakes exactly one waiting send. Each instance has
        /// its own.
        /// </summary>
        private Semaphore _pool;
        private readonly ILogger<CommandProcessor> _logger;

        /// <summary>
        /// Builds the reader and the sender over the same port. Neither is started until
        /// StartReader.
        /// </summary>
        public CommandProcessor(SerialPort port)
        {
            using ILoggerFactory loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            _logger = loggerFactory.CreateLogger<CommandProcessor>();

            _reader = new SerialReader(port);
            _sender = new SerialSender(port);
            this.port = port;

            _pool = new Semaphore(0, int.MaxValue);
        }

        internal void StopReader()
        {
            _reader.Stop();
            _sender.Stop();
            _reader.FrameReceived -= Reader_FrameReceived;
        }

        /// <summary>
        /// Pair each call with StopReader. Calling it twice adds the handler twice, so every frame
        /// would then be handled twice.
        /// </summary>
        internal void StartReader()
        {
            _reader.Start();
            _sender.Start();
            _reader.FrameReceived += Reader_FrameReceived;
        }

        private void Reader_FrameReceived(object source, FrameReceivedEventArgs args)
        {
            
            // A frame counts as the pending reply only if both fields match. For example, a
            // request with sequence 5 gets its reply queued only when the reply also carries
            // sequence 5 and the same TypeOfFrame.
            if (waitingFrame != null && waitingFrame.SequenceNumber == args.Frame.SequenceNumber && waitingFrame.TypeOfFrame == args.Frame.TypeOfFrame)
            {
                _logger.LogInformation("Queue Frame");
                queue.Enqueue(args.Frame);
                _pool.Release();
            }
            else
            {
                _logger.LogInformation("Process Frame");
                // Only async event wrappers are handled here. A frame of any other type that does
                // not match the pending request has no effect.
                switch(args.Frame.TypeOfFrame)
                {
                    case SerialFrame.FrameType.AsyncEventHex:
                        AsyncEventHexFrameResponse frameAsyncEventHexFrameResponse = args.Frame as AsyncEventHexFrameResponse;
                        ProcessFrame(frameAsyncEventHexFrameResponse.InnerFrame);
                        break;

                    case SerialFrame.FrameType.AsyncEvent:
                        AsyncEventFrameResponse asyncEventFrameResponse = args.Frame as AsyncEventFrameResponse;
                        ProcessFrame(asyncEventFrameResponse.InnerFrame);
                        break;
                }
            }

        }

        /// <summary>
        /// Turns an unwrapped inner frame into one of the public events. Frame types other than
        /// RS232, DIN and SmartLockerProtocol are ignored.
        /// </summary>
        private void ProcessFrame(SerialFrame frame)
        {
            switch (frame.TypeOfFrame)
            {
                case SerialFrame.FrameType.RS232:
                    _logger.LogInformation("Process 232");
                    RS232FrameResponse frame232 = frame as RS232FrameResponse;
                    _logger.LogInformation($"[{frame232.Origin}] Process 232: {frame232.CardID}");
                    TokenReceivedEventArgs args232 = new()
                    {
                        Origin = frame232.Origin,
                        Token = frame232.CardID
                    };
                    // Requires a subscriber. With none attached, the event field is null and this
                    // call throws a NullReferenceException. The same holds for DINReceived and
                    // DoorStatusReceived below.
                    TokenReceived(this, args232);

                    break;

                case SerialFrame.FrameType.DIN:
                    _logger.LogInformation("Process DIN");
                    DINFrameResponse frameDIN = frame as DINFrameResponse;
                    _logger.LogInformation($"[{frameDIN.ID}] Process DIN: {frameDIN.Status}");
                    DINReceivedEventArgs args = new()
                    {
                        ID = frameDIN.ID,
                        Status = (PinState)frameDIN.Status
                    };
                    DINReceived(this, args);
                    break;

                case SerialFrame.FrameType.SmartLockerProtocol:
                    _logger.LogInformation("Process SmartLocker");
                    SmartLockerProtocolFrameResponse frameProtocol = frame as SmartLockerProtocolFrameResponse;

                    if (frameProtocol != null)
                    {
                        
                        // Only ReadDoor replies produce an event. Other locker frame types inside
                        // the protocol frame are ignored.
                        if (frameProtocol.ResponseFrame.TOF == LockerTypeOfFrame.ReadDoor)
                        {
                            ReadDoorResponse doorFrame = frameProtocol.ResponseFrame as ReadDoorResponse;
                            if (doorFrame != null)
                            {
                                _logger.LogInformation("Door Closed: " + doorFrame.Status.ToString());

                                DoorReceivedEventArgs doorArgs = new()
                                {
                                    DoorStatus = doorFrame.Status
                                };

                                DoorStatusReceived(this, doorArgs);
                            }
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Sends a frame and waits up to 500 ms for its reply. It returns null on a timeout, or
        /// when the queued head belongs to another request. Replies that came too late for an
        /// earlier request are dropped before sending.
        /// </summary>
        public async Task<SerialFrame> SendFrame(SerialFrame frame)
        {
            return await Task.Run(() => {
                // Sets waitingFrame before sending so the reader can match the reply. Old queued
                // replies are cleared before the send, so the wait that follows can only see
                // replies to this request.
                waitingFrame = frame;
                queue.Clear();
                // Drains every stale count without blocking. For example, two late releases leave
                // a count of 2, and two successful WaitOne(0) calls bring it back to 0 before the
                // loop exits.
                while (_pool.WaitOne(0)) { }
                _sender.Send(frame, 10);
                // The result of the wait is ignored. Whether the queue holds anything decides
                // between reply and timeout.
                _pool.WaitOne(500);

                if(queue.Count > 0)
                {
                    SerialFrame responseFrame = queue.Peek();
                    if (responseFrame.SequenceNumber == frame.SequenceNumber && responseFrame.TypeOfFrame == frame.TypeOfFrame)
                    {
                        return queue.Dequeue();
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    _logger.LogInformation("Message Timeout: " + frame.GetFrame());
                    
                    return null;
                }
            });
        }

        /// <summary>
        /// Does not set waitingFrame or wait on _pool. Any reply is matched only against whatever
        /// request SendFrame last set.
        /// </summary>
        internal void SendFrameWithoutResponse(SerialFrame frame)
        {
            _sender.Send(frame, 10);
        }
    }

    /// <summary>
    /// Carries which digital input reported and its level.
    /// </summary>
    public class DINReceivedEventArgs : EventArgs
    {
        public DINOrigin ID { get; set; }
        public PinState Status { get; set; }
    }

    public class DoorReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Copied straight from the Status of a ReadDoorResponse.
        /// </summary>
        public bool DoorStatus { get; set; }
    }

    /// <summary>
    /// Token holds the CardID from an RS232 frame, and Origin holds the source that frame reports.
    /// </summary>
    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenOrigin Origin { get; set; }
        public string Token { get; set; }
    }
}
