using System.IO.Ports;
using BoardStandIn;
using HMITicket.Hardware.Frames;
using HMITicket.Hardware.Frames.Request;
using HMITicket.Hardware.Frames.Request.Modbus;
using Locker.Hardware;

namespace HMITicket.Tests;

public class CommandProcessorTests
{
    private readonly Board _board = new();
    private readonly CommandProcessor _processor;
    private readonly TaskCompletionSource<bool> _door = new();

    public CommandProcessorTests()
    {
        SerialPort port = new(_board.Path);
        port.Open();
        _processor = new CommandProcessor(port);
        // All three events are subscribed before StartReader, as in HardwareManager; the door
        // event completes _door.
        _processor.TokenReceived += (sender, e) => { };
        _processor.DINReceived += (sender, e) => { };
        _processor.DoorStatusReceived += (sender, e) => _door.TrySetResult(e.DoorStatus);
        _processor.StartReader();
    }

    [Fact]
    public async Task SendFramePairsTheReplyAndTimesOutWithoutOne()
    {
        RelaysFrame request = new(2, 1, 5);

        SerialFrame reply = await _processor.SendFrame(request);
        Assert.IsType<RelaysFrameResponse>(reply);
        Assert.Equal(request.SequenceNumber, reply.SequenceNumber);

        // No fields: the board gets no frame and does not answer.
        SerialFrame unanswered = new();
        Assert.Null(await _processor.SendFrame(unanswered));

        // Its reply comes late, twice; the next request still gets its own.
        _board.Send($"$0,0,{unanswered.SequenceNumber},0#");
        _board.Send($"$0,0,{unanswered.SequenceNumber},0#");
        // The pause lets the reader take both late replies, which match no waiting request, before
        // the next request is sent.
        Thread.Sleep(300);
        Assert.IsType<RelaysFrameResponse>(await _processor.SendFrame(new RelaysFrame(2, 0, 0)));
    }

    [Fact]
    public async Task SendingGoesOnAfterAStopAndAStart()
    {
        _processor.StopReader();
        // Gives the stopped reader time to end before a new one starts.
        Thread.Sleep(100);
        _processor.StartReader();

        Assert.IsType<RelaysFrameResponse>(await _processor.SendFrame(new RelaysFrame(2, 1, 5)));
    }

    [Fact]
    public async Task TwoPortsEachGetTheirOwnReplies()
    {
        Board other = new();
        SerialPort port = new(other.Path);
        port.Open();
        CommandProcessor second = new(port);
        second.StartReader();

        // Both ports have a request in flight at once, five times over, and each must get a relay
        // reply of its own.
        for (int i = 0; i < 5; i++)
        {
            SerialFrame?[] replies = await Task.WhenAll(_processor.SendFrame(new RelaysFrame(2, 1, 5)), second.SendFrame(new RelaysFrame(2, 1, 5)));
            Assert.All(replies, reply => Assert.IsType<RelaysFrameResponse>(reply));
        }
    }

    [Fact]
    public async Task DoorFrameRaisesTheDoorEvent()
    {
        // A door read answer for door 1: the same bytes as the request, CRC included.
        _board.Send($"$0,100,9,20,{new ReadDoorRequest(1, 2, 1).Payload}#");

        // The door event must fire with true within 5 s.
        Assert.True(await _door.Task.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public void StrayTextIsLoggedAsExtra()
    {
        TextWriter console = Console.Out;
        StringWriter captured = new();
        // The reader thread writes while the test reads, hence the synchronized writer; finally
        // puts the console back for the other tests.
        Console.SetOut(TextWriter.Synchronized(captured));
        try
        {
            _board.Send("boot v1.2");
            // Waits up to 5 s: 50 tries of 100 ms each.
            for (int i = 0; i < 50 && !captured.ToString().Contains("Extra"); i++)
                Thread.Sleep(100);
        }
        finally
        {
            Console.SetOut(console);
        }

        // Text outside $...# framing is logged under the reader's name as Extra.
        Assert.Contains("[SerialReader] Extra: boot v1.2", captured.ToString());
    }
}
