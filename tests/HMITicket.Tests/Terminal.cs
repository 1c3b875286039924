using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using AccessConfig.Data;
using BoardStandIn;
using HMITicket.Business;
using HubStandIn;
using Microsoft.Extensions.Configuration;

namespace HMITicket.Tests;

/// <summary>
/// The program as Startup joins it, against the board and hub stand-ins: cards 0A0B0C0D and
/// 1A1B1C1D are on the hub's list, which holds 3 panels.
/// </summary>
public sealed class Terminal : IDisposable
{
    public Board Board { get; } = new();
    public Hub Hub { get; }
    public string HubUrl { get; }
    public AccessIOApp App { get; } = new();

    public Terminal()
    {
        // The database is reset and Server saved before Startup, so Startup finds them when it
        // runs.
        TestDb.Reset();
        (Hub, HubUrl) = StartHub();
        new DB2().SaveConfig("Server", HubUrl, false);
        Program.Configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["Serial"] = Board.Path })
            .Build();
        App.Startup();
    }

    public static (Hub, string) StartHub(int port = 0)
    {
        // Port 0 takes a free loopback port. An explicit port lets HubTests start a hub on an
        // address the program already targets.
        port = port == 0 ? FreePort() : port;
        return (new Hub(port, new[] { "0A0B0C0D", "1A1B1C1D" }, 3), $"http://127.0.0.1:{port}/");
    }

    public static int FreePort()
    {
        // Binding to port 0 lets the OS choose a free port, which is read and then released for
        // the hub to use.
        TcpListener listener = new(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// The relay commands that reach the board, as "index,state[,time]".
    /// </summary>
    public List<string> TakeRelays(int count, int waitMs = 3000)
    {
        return TakeRelays(Board, count, waitMs);
    }

    public static List<string> TakeRelays(Board board, int count, int waitMs = 3000)
    {
        List<string> relays = new();
        // Collects frames until count are taken or no frame arrives within waitMs. The first three
        // comma fields of each frame are dropped, so "a,b,c,0,1,20" becomes "0,1,20".
        while (relays.Count < count && board.Requests.TryTake(out string? frame, waitMs))
            relays.Add(string.Join(",", frame.Split(',').Skip(3)));
        return relays;
    }

    public void Clear()
    {
        while (Board.Requests.TryTake(out _)) { }
        while (Hub.Calls.TryTake(out _)) { }
    }

    public static string TakeCall(Hub hub, string method, int waitMs = 5000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Calls for other methods are taken and discarded. The wait shrinks as time passes, so the
        // total stays near waitMs, and "" means no matching call came.
        while (hub.Calls.TryTake(out string? call, Math.Max(0, waitMs - (int)watch.ElapsedMilliseconds)))
        {
            // The trailing space stops a method name from matching a longer name that starts with
            // it.
            if (call.StartsWith(method + " "))
                return call;
        }
        return "";
    }

    /// <summary>
    /// The program itself, started as the README says, in the tests' folder.
    /// </summary>
    public static Process StartProgram(string serial, List<string> output)
    {
        string stubs = AppContext.BaseDirectory;
        // Walks up from the output folder to the first parent that contains a stubs directory.
        while (!Directory.Exists(Path.Combine(stubs, "stubs")))
            stubs = Path.GetDirectoryName(stubs)!;
        ProcessStartInfo info = new("dotnet", $"HMITicket.dll --Serial={serial}")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true
        };
        // Putting the stubs folder first makes the program run those scripts ahead of system
        // commands. ':' is the Unix PATH separator.
        info.Environment["PATH"] = Path.Combine(stubs, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
        Process program = Process.Start(info)!;
        // Lines arrive on another thread, so the list is locked just as StartTests locks it when
        // reading.
        program.OutputDataReceived += (sender, e) => { lock (output) output.Add(e.Data ?? ""); };
        program.BeginOutputReadLine();
        return program;
    }

    public void Dispose()
    {
        Hub.Dispose();
    }
}

[CollectionDefinition("terminal")]
public class TerminalCollection : ICollectionFixture<Terminal>
{
}
