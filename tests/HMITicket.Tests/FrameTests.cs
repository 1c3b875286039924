/*
 * Unit tests of frame text, run without a port. Request frames give their $...# line, and a door
 * request's payload parses back as its own response. Comma-split reply and async lines become
 * typed frames.
 */
using HMITicket.Hardware;
using HMITicket.Hardware.Frames;
using HMITicket.Hardware.Frames.Request;
using HMITicket.Hardware.Frames.Request.Modbus;

namespace HMITicket.Tests;

public class FrameTests
{
    [Fact]
    public void RequestFramesGiveTheirWireText()
    {
        RelaysFrame on = new(3, 1, 20);
        RelaysFrame off = new(128, 0, 0);
        GetFrame get = new(1, 9, 0);

        // The off frame, with status 0 and timeout 0, has no timeout field; each new frame takes
        // the next sequence number.
        Assert.Equal($"$0,16,{on.SequenceNumber},3,1,20#", on.GetFrame());
        Assert.Equal($"$0,16,{off.SequenceNumber},128,0#", off.GetFrame());
        Assert.Equal($"$0,2,{get.SequenceNumber},1,9,0#", get.GetFrame());
        Assert.Equal(on.SequenceNumber + 1, off.SequenceNumber);
    }

    [Fact]
    public void ModbusRequestCarriesACrcThatResponseFrameAccepts()
    {
        ReadDoorRequest request = new(1, 2, 1);

        Assert.Equal($"$0,20,{request.SequenceNumber},{request.Payload}#", request.GetFrame());
        // The payload alone parses back as a ReadDoor reply for address 2 with Status true.
        ReadDoorResponse response = Assert.IsType<ReadDoorResponse>(ResponseFrame.ConvertFrame(request.Payload));
        Assert.Equal(LockerTypeOfFrame.ReadDoor, response.TOF);
        Assert.Equal(2, response.SecondLevelAddress);
        Assert.True(response.Status);

        // The last two characters are changed, to 01, or to 00 if they were 00, and ConvertFrame
        // then gives null.
        string badCrc = request.Payload[..^2] + (request.Payload[^2..] == "00" ? "01" : "00");
        Assert.Null(ResponseFrame.ConvertFrame(badCrc));
    }

    [Fact]
    public void GetReplyTakesAVersionThatIsNoNumber()
    {
        // After type 2, the sequence number and result 0, a single field is read as Version even
        // when it is not a number. Three fields are read as Registry 8, Version v2 and lockers
        // [7].
        GetFrameResponse version = Assert.IsType<GetFrameResponse>(SerialFrame.GetExtendedFrame("0,2,4,0,1.2.3".Split(',')));
        Assert.Equal("1.2.3", version.Version);

        GetFrameResponse lockers = Assert.IsType<GetFrameResponse>(SerialFrame.GetExtendedFrame("0,2,5,0,8,v2,7".Split(',')));
        Assert.Equal("v2", lockers.Version);
        Assert.Equal(8, lockers.Registry);
        Assert.Equal(new[] { 7 }, lockers.Lockers);
    }

    [Fact]
    public void AsyncCardEventDecodesItsHexText()
    {
        // Type 100 wraps card event 15 from origin 2, RS232A. 3031413246 is the hex of ASCII
        // 01A2F, and the inner frame keeps sequence number 7.
        SerialFrame frame = SerialFrame.GetExtendedFrame("0,100,7,15,2,3031413246".Split(','));

        AsyncEventFrameResponse async = Assert.IsType<AsyncEventFrameResponse>(frame);
        RS232FrameResponse card = Assert.IsType<RS232FrameResponse>(async.InnerFrame);
        Assert.Equal(7, card.SequenceNumber);
        Assert.Equal(TokenOrigin.RS232A, card.Origin);
        Assert.Equal("01A2F", card.CardID);
    }

    [Fact]
    public void AsyncInputEventKeepsItsFields()
    {
        AsyncEventFrameResponse async = Assert.IsType<AsyncEventFrameResponse>(SerialFrame.GetExtendedFrame("0,100,8,23,1,0".Split(',')));

        DINFrameResponse din = Assert.IsType<DINFrameResponse>(async.InnerFrame);
        // Input 1 maps to DIN1, and its state 0 is kept as Status.
        Assert.Equal(DINOrigin.DIN1, din.ID);
        Assert.Equal(0, din.Status);
    }
}
