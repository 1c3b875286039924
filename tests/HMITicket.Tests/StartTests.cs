using AccessConfig.Data;
using BoardStandIn;

namespace HMITicket.Tests;

[Collection("terminal")]
public class StartTests
{
    [Fact]
    public void ProgramStartsAgainstTheBoardAndTheHub()
    {
        TestDb.Reset();
        var (hub, url) = Terminal.StartHub();
        using (hub)
        {
            new DB2().SaveConfig("Server", url, false);
            Board board = new();
            List<string> output = new();
            using var program = Terminal.StartProgram(board.Path, output);
            try
            {
                // Allows up to 30 s for the first ping, since the process has to start and connect
                // first.
                Assert.NotEqual("", Terminal.TakeCall(hub, "AccessIOPing", 30000));
                board.Card(2, "0A0B0C0D");

                // By TakeRelays' format, the last of seven relay commands is relay 0 set to state
                // 1 with time 20.
                Assert.Equal("0,1,20", Terminal.TakeRelays(board, 7).Last());
                Assert.True(Directory.Exists(Path.Combine(AppContext.BaseDirectory, "files")));
                Assert.Equal("DENIED", new DB2().GetConfig("REL2_Mode"));
                Assert.Equal(url, new DB2().GetConfig("Server"));
                // The output list is filled from the process's output event on another thread, so
                // it is read under the same lock.
                lock (output)
                    Assert.Contains("mio-nmcli mio-ethernet 192.168.1.200/24 192.168.1.1 8.8.8.8", output);
            }
            finally
            {
                // Kill(true) ends the whole process tree, so the program does not outlive the
                // test.
                program.Kill(true);
            }
        }
    }
}
