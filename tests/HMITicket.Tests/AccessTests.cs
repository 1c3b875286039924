using HMITicket.Business;

namespace HMITicket.Tests;

/// <summary>
/// Tests in one xUnit collection never run in parallel, so each test has the terminal to itself;
/// the constructor's Clear drops whatever an earlier test left behind.
/// </summary>
[Collection("terminal")]
public class AccessTests
{
    /// <summary>
    /// In these tests every opening comes after these six off frames: output 128, then relays 0 to
    /// 4.
    /// </summary>
    private static readonly string[] AllOff = { "128,0", "0,0", "1,0", "2,0", "3,0", "4,0" };
    private readonly Terminal _terminal;

    public AccessTests(Terminal terminal)
    {
        _terminal = terminal;
        _terminal.Clear();
    }

    [Fact]
    public void CardAccessFollowsTheHubsDecision()
    {
        _terminal.Board.Card(2, "0A0B0C0D");
        Assert.Equal(AllOff.Append("0,1,20"), _terminal.TakeRelays(7));

        _terminal.Board.Card(2, "55667788");
        Assert.Equal(AllOff.Append("1,1,30"), _terminal.TakeRelays(7));
    }

    [Fact]
    public void TheSameCardInsideTimeBetweenCardsIsRejected()
    {
        _terminal.Board.Card(2, "99887766");
        Assert.Equal(7, _terminal.TakeRelays(7).Count);

        // The repeat opens nothing within 1 s and is never passed on: the hub saw only one
        // AccessIORequest with this card, and a second take finds none.
        _terminal.Board.Card(2, "99887766");
        Assert.Empty(_terminal.TakeRelays(1, 1000));
        Assert.Contains("99887766", Terminal.TakeCall(_terminal.Hub, "AccessIORequest", 0));
        Assert.Equal("", Terminal.TakeCall(_terminal.Hub, "AccessIORequest", 0));
    }

    /// <summary>
    /// Origins used here are 0 Wiegand A, 2 RS232 A and 3 RS232 B. RS232 B reverses the bytes,
    /// turning 01020304 into 04030201, and ends with 1. Wiegand A drops the trailing zeros and
    /// keeps the last eight characters, turning AABBCCDDEEFF0000 into CCDDEEFF. A 24-letter token
    /// goes with 1, CARTAO_OCR's value, in front.
    /// </summary>
    [Theory]
    [InlineData(3, "01020304", "[0,\"04030201\",1]")]
    [InlineData(0, "AABBCCDDEEFF0000", "[0,\"CCDDEEFF\",0]")]
    [InlineData(2, "ABCDEFGHIJKLMNOPQRSTUVWX", "[1,\"ABCDEFGHIJKLMNOPQRSTUVWX\",0]")]
    // Only the trailing zeros go; an odd-length token and a short Wiegand token still reach
    // the hub.
    [InlineData(2, "12000034560000", "[0,\"1200003456\",0]")]
    [InlineData(2, "01A2F", "[0,\"01A2F\",0]")]
    [InlineData(0, "1234560000", "[0,\"123456\",0]")]
    public void TokensAreFormattedPerReaderBeforeTheHub(int origin, string card, string sent)
    {
        _terminal.Board.Card(origin, card);
        Assert.Equal("AccessIORequest " + sent, Terminal.TakeCall(_terminal.Hub, "AccessIORequest"));
        _terminal.TakeRelays(7);
    }

    [Fact]
    public void RexInputsOpenTheirOutputs()
    {
        // Input 0 going to 0 opens output 128 for 10. Input 1 opens all six outputs after the six
        // offs, with timeouts 10 to 60. Input 0 going back to 1 opens nothing.
        _terminal.Board.Input(0, 0);
        Assert.Equal(AllOff.Append("128,1,10"), _terminal.TakeRelays(7));

        _terminal.Board.Input(1, 0);
        Assert.Equal(AllOff.Concat(new[] { "128,1,10", "0,1,20", "1,1,30", "2,1,40", "3,1,50", "4,1,60" }), _terminal.TakeRelays(12));

        _terminal.Board.Input(0, 1);
        Assert.Empty(_terminal.TakeRelays(1, 1000));
    }

    [Fact]
    public void PhotocellDeniesWithoutAGrantedCardAndClosesAfterOne()
    {
        // Input 1 becomes a photocell for this test only; finally restores REX, because the other
        // tests share the same configuration.
        ConfigManager.Instance.IN1_Type = InType.PHOTOCELL;
        try
        {
            _terminal.Board.Card(2, "77777777");
            _terminal.TakeRelays(7);
            _terminal.Board.Input(0, 1);
            // After card 77777777 the photocell opens output 128 for 10. After card 1A1B1C1D it
            // only switches 128 off, and nothing more comes within 1 s.
            Assert.Equal(AllOff.Append("128,1,10"), _terminal.TakeRelays(7));

            _terminal.Board.Card(2, "1A1B1C1D");
            _terminal.TakeRelays(7);
            _terminal.Board.Input(0, 1);
            Assert.Equal(new[] { "128,0" }, _terminal.TakeRelays(7, 1000));
        }
        finally
        {
            ConfigManager.Instance.IN1_Type = InType.REX;
        }
    }
}
