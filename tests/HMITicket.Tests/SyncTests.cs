using AccessConfig.Data;
using BoardStandIn;
using HMITicket.DB;
using HMITicket.DB.Model;

namespace HMITicket.Tests;

[Collection("terminal")]
public class SyncTests
{
    private readonly Terminal _terminal;

    public SyncTests(Terminal terminal)
    {
        _terminal = terminal;
        _terminal.Clear();
        // Runs after Clear, so each test starts with a new database file and default settings.
        TestDb.Reset();
    }

    /// <summary>
    /// Writes events straight into the database in one save, without DBContext.AddEventAsync, so
    /// nothing is sent to the hub.
    /// </summary>
    private static void AddEvents(params Event[] events)
    {
        using DB2 db = new();
        db.Events.AddRange(events);
        db.SaveChanges();
    }

    [Fact]
    public void ProgramLoopSyncsWithTheHub()
    {
        var (hub, url) = Terminal.StartHub();
        using (hub)
        {
            new DB2().SaveConfig("Server", url, false);
            // An event dated a minute ago gives the program loop one pending event to send.
            AddEvents(new Event { When = DateTime.Now.AddMinutes(-1), Upd = DateTime.Now.AddMinutes(-1) });
            List<string> output = new();
            using var program = Terminal.StartProgram(new Board().Path, output);
            try
            {
                Assert.NotEqual("", Terminal.TakeCall(hub, "AccessLog", 30000));
                // Polls up to 50 × 200 ms, about 10 s, for the sent event to be removed locally.
                for (int i = 0; i < 50 && new DB2().Events.Any(); i++)
                    Thread.Sleep(200);

                Assert.Single(hub.AccessLog);
                Assert.Empty(new DB2().Events);
                // The two passes match the two cards on the hub's list.
                Assert.Equal(2, new DB2().GrantedList.Count());
                Assert.True(new DB2().Status.Single().LastWhitelistRequest > DateTime.Now.AddMinutes(-1));
            }
            finally
            {
                program.Kill(true);
            }
        }
    }

    [Fact]
    public async Task GrantedListAddsNewPassesAndUpdatesKnownOnes()
    {
        using (DB2 db = new())
        {
            // Pass 2 is already stored with a past end date and an in-count of 4, so the update
            // can be seen to overwrite both. Pass 1 exists only on the hub.
            db.GrantedList.Add(new GrantedList { Id = 2, End = new DateTime(2020, 1, 1), InCount = 4 });
            db.SaveChanges();
        }

        await CommManager.SendGrantedListRequest();

        using DB2 check = new();
        Assert.Equal(new[] { 1, 2 }, check.GrantedList.OrderBy(g => g.Id).Select(g => g.Id));
        // The known pass takes the hub's values, its local count included.
        Assert.All(check.GrantedList, g => Assert.True(g.End > DateTime.Now && g.InCount == 0 && g.OutCount == 0));
        Assert.True(check.Status.Single().LastWhitelistRequest > DateTime.Now.AddMinutes(-1));
    }

    [Fact]
    public async Task AccessLogMarkMovesOnlyWhenTheHubAnswersOk()
    {
        AddEvents(new Event { When = DateTime.Now, Upd = DateTime.Now });
        // With AccessLogOk false the hub refuses the log, so LastAccessLogSent must stay at its
        // default.
        _terminal.Hub.AccessLogOk = false;
        try
        {
            await CommManager.SendAccessLog();
            Assert.Contains("\"When\"", Terminal.TakeCall(_terminal.Hub, "AccessLog"));
            Assert.Equal(default, new DB2().Status.Single().LastAccessLogSent);
        }
        finally
        {
            _terminal.Hub.AccessLogOk = true;
        }

        // The refused event goes out again.
        await CommManager.SendAccessLog();
        Assert.Contains("\"When\"", Terminal.TakeCall(_terminal.Hub, "AccessLog"));
        Assert.True(new DB2().Status.Single().LastAccessLogSent > DateTime.Now.AddMinutes(-1));
    }

    [Fact]
    public async Task CleanupRemovesDeletedAndLongEndedPassesAndSentEvents()
    {
        using (DB2 db = new())
        {
            // Pass 1 is deleted, pass 2 ended 16 days ago, pass 3 ended 14 days ago and pass 4 is
            // active. Event 1 is older than LastAccessLogSent, set one hour back, and event 2 is
            // newer. Keeping passes 3 and 4 and only event 2 shows that the cutoff for ended
            // passes lies between 14 and 16 days, and that only events before the send mark are
            // removed.
            db.GrantedList.AddRange(
                new GrantedList { Id = 1, End = DateTime.Now.AddDays(10), Deleted = true },
                new GrantedList { Id = 2, End = DateTime.Now.AddDays(-16) },
                new GrantedList { Id = 3, End = DateTime.Now.AddDays(-14) },
                new GrantedList { Id = 4, End = DateTime.Now.AddDays(10) });
            db.Status.Single().LastAccessLogSent = DateTime.Now.AddHours(-1);
            db.Events.AddRange(
                new Event { Id = 1, When = DateTime.Now.AddHours(-2) },
                new Event { Id = 2, When = DateTime.Now });
            db.SaveChanges();
        }

        await DBContext.DatabaseCleanupAsync();

        using DB2 check = new();
        Assert.Equal(new[] { 3, 4 }, check.GrantedList.OrderBy(g => g.Id).Select(g => g.Id));
        Assert.Equal(2, check.Events.Single().Id);
    }

    [Fact]
    public async Task AddEventStoresTheEventAndSendsIt()
    {
        // Unlike AddEvents, AddEventAsync both stores the event and sends it to the hub.
        Assert.True(await DBContext.AddEventAsync(new Event { When = DateTime.Now, Upd = DateTime.Now }));

        Assert.Single(new DB2().Events);
        Assert.Contains("\"When\"", Terminal.TakeCall(_terminal.Hub, "AccessLog"));
    }

    [Fact]
    public async Task PanelCountAndInitReachTheHub()
    {
        // 3 is the panel count that Terminal.StartHub gives the fixture's hub.
        Assert.Equal(3, await CommManager.GetFreeSpotCount());

        await CommManager.RequestInit();
        // This test stored no events, so the access log sent after RequestInit is empty.
        Assert.Equal("AccessLog []", Terminal.TakeCall(_terminal.Hub, "AccessLog"));
    }
}
