/*
 * Queues outgoing messages and writes them to the serial port from one background thread. Send
 * adds a request under a lock on the list and re-sorts it by ascending priority. Process, started
 * by Start, polls every 10 ms, writes the head of the list whenever the port is open, and removes
 * it only after the write succeeds. Stop lets the loop end after its current pass but keeps the
 * queue, so pending messages go out after the next Start.
 */
using HMITicket.Hardware.Frames;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace HMITicket.Hardware
{
    public class SerialSender
    {
        private SerialPort _port;
        /// <summary>
        /// Pending requests, kept sorted so that index 0 is the next to send; the list is also the
        /// lock for every access to it.
        /// </summary>
        List<SerialRequest> frames;
        Thread sendThread;
        /// <summary>
        /// Read by the loop on each pass; clearing it ends Process within about one 10 ms sleep.
        /// </summary>
        private bool enabled = true;
        private ILogger<SerialSender> _logger;

        public SerialSender(SerialPort port)
        {
            using var factory = LoggerFactory.Create(builder => builder.AddConsole());
            _logger = factory.CreateLogger<SerialSender>();

            this._port = port;
            this.frames = new List<SerialRequest>();
            // Created unstarted, so nothing is sent until Start; IsBackground keeps the thread
            // from holding the process open at exit.
            this.sendThread = new Thread(Process) { IsBackground = true };
        }
        public void Send(SerialFrame frame, int priority = 10)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            lock (frames)
            {
                // GetFrame turns the frame into the text that is written to the port.
                frames.Add(new SerialRequest(frame.GetFrame(), priority));

                // Lower Priority values sort first, so with queued priorities 10 and 10, a Send
                // with priority 1 goes next. List.Sort is not stable, so requests of equal
                // priority are not guaranteed to keep the order they were added in.
                frames.Sort((SerialRequest x, SerialRequest y) =>
                {
                    if (x == null && y == null)
                        return 0;
                    else if (x == null)
                        return -1;
                    else if (y == null)
                        return 1;
                    else
                        return x.Priority.CompareTo(y.Priority);
                });
            }
        }
        public void Send(string frame, int priority = 10)
        {
            lock (frames)
            {
                // Same queueing as the overload above, for text that is written to the port as
                // given.
                frames.Add(new SerialRequest(frame, priority));

                frames.Sort((SerialRequest x, SerialRequest y) =>
                {
                    if (x == null && y == null)
                        return 0;
                    else if (x == null)
                        return -1;
                    else if (y == null)
                        return 1;
                    else
                        return x.Priority.CompareTo(y.Priority);
                });
            }
        }
        public void Stop()
        {
            _logger.LogInformation("SerialSender stopped!");
            // Queued requests are kept, and a write in progress finishes first.
            this.enabled = false;
        }
        public void Start()
        {
            _logger.LogInformation("SerialSender started!");
            this.enabled = true;

            // A Thread cannot be started twice, so a loop that has ended gets a new thread.
            if (sendThread.IsAlive == false)
            {
                // A first Start finds the Unstarted thread from the constructor and starts it as
                // it is. If Stop and Start both come before the loop notices, IsAlive is still
                // true, and the old loop simply goes on because enabled is true again.
                if (sendThread.ThreadState.HasFlag(ThreadState.Stopped))
                    sendThread = new Thread(Process) { IsBackground = true };
                sendThread.Start();
            }
        }

        private void Process()
        {
            while (enabled)
            {
                // When the port is null or closed the loop only sleeps, and Send keeps adding to
                // the list.
                if (_port is not null && _port.IsOpen)
                {
                    lock (frames)
                    {
                        if (frames.Count > 0)
                        {
                            var frame = frames[0].Message;

                            // Writing inside the lock blocks callers of Send for as long as the
                            // write takes. A failed write keeps the message for the next round.
                            try
                            {
                                _port.Write(frame);
                                frames.RemoveAt(0);
                                _logger.LogInformation("Sent: " + frame);
                            }
                            catch (Exception e)
                            {
                                _logger.LogError("Send failed: " + e.Message);
                            }
                        }
                    }
                }

                // Each pass sends at most one message, so this sleep paces sending to about one
                // message per 10 ms and keeps the loop from spinning.
                Thread.Sleep(10);
            }
        }
    }
}
