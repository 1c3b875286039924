// Stand-in for the ticket portal's hub (a server that commands terminals, not to be had here):
// HardwareHub on 127.0.0.1, speaking the ASP.NET SignalR 2 client protocol over long polling,
// with the methods that the terminal invokes and OpenDoor towards every connected terminal.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;

namespace HubStandIn;

public class Hub : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly ConcurrentDictionary<string, Channel<string>> _connections = new();
    private readonly HashSet<string> _cards;
    private readonly DateTime _listChanged = DateTime.Now;
    private int _messageId;

    /// <summary>What PanelCount answers.</summary>
    public int PanelCount { get; }

    /// <summary>Whether AccessLog answers Ok; a test may set it false.</summary>
    public bool AccessLogOk { get; set; } = true;

    /// <summary>Every hub call received, as "Method [arguments]".</summary>
    public BlockingCollection<string> Calls { get; } = new();

    /// <summary>The events received through AccessLog.</summary>
    public List<JsonNode> AccessLog { get; } = new();

    public Hub(int port, IEnumerable<string> cards, int panelCount)
    {
        _cards = new HashSet<string>(cards);
        PanelCount = panelCount;
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        _ = Task.Run(Listen);
    }

    /// <summary>Calls OpenDoor(barrier) on every connected terminal.</summary>
    public void OpenDoor(int barrier)
    {
        string message = JsonSerializer.Serialize(new { H = "HardwareHub", M = "OpenDoor", A = new[] { barrier } });
        foreach (var queue in _connections.Values)
            queue.Writer.TryWrite(message);
    }

    public void Dispose()
    {
        _listener.Close();
    }

    private async Task Listen()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Handle(context);
        }
    }

    private async Task Handle(HttpListenerContext context)
    {
        string path = context.Request.Url!.AbsolutePath;
        string token = context.Request.QueryString["connectionToken"] ?? "";
        string answer;
        try
        {
            switch (path[(path.LastIndexOf('/') + 1)..])
            {
                case "negotiate":
                    string id = Guid.NewGuid().ToString();
                    _connections[id] = Channel.CreateUnbounded<string>();
                    answer = JsonSerializer.Serialize(new
                    {
                        Url = "/signalr",
                        ConnectionToken = id,
                        ConnectionId = id,
                        KeepAliveTimeout = (double?)null,
                        DisconnectTimeout = 30.0,
                        ConnectionTimeout = 110.0,
                        TryWebSockets = false,
                        ProtocolVersion = "2.1",
                        TransportConnectTimeout = 5.0,
                        LongPollDelay = 0.0
                    });
                    break;
                case "connect" when context.Request.QueryString["transport"] == "longPolling":
                    answer = JsonSerializer.Serialize(new { C = NextMessageId(), S = 1, M = Array.Empty<object>() });
                    break;
                case "start":
                    answer = "{\"Response\":\"started\"}";
                    break;
                case "poll":
                case "reconnect":
                    // A token this hub never gave out gets a new, empty queue here, whereas the
                    // SignalR server refuses a connection token it did not issue.
                    answer = await Poll(_connections.GetOrAdd(token, _ => Channel.CreateUnbounded<string>()));
                    break;
                case "send":
                    string form = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                    string data = WebUtility.UrlDecode(form.Split('=', 2)[1]);
                    answer = Invoke(JsonNode.Parse(data)!);
                    break;
                case "abort":
                    _connections.TryRemove(token, out _);
                    answer = "";
                    break;
                default:
                    context.Response.StatusCode = 404;
                    answer = "";
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("hub: " + e.Message);
            context.Response.StatusCode = 500;
            answer = "";
        }
        byte[] body = Encoding.UTF8.GetBytes(answer);
        context.Response.ContentType = "application/json";
        try
        {
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
        catch (Exception)
        {
            // The terminal went away while its poll was held.
        }
    }

    private string NextMessageId()
    {
        return Interlocked.Increment(ref _messageId).ToString();
    }

    /// <summary>
    /// Held until a message for the terminal is queued, or 20 s without one.
    /// </summary>
    private async Task<string> Poll(Channel<string> queue)
    {
        List<JsonNode> messages = new();
        using CancellationTokenSource timeout = new(20000);
        try
        {
            // A poll is held for at most 20 s, although negotiate announces a ConnectionTimeout of
            // 110 s, which a SignalR server uses as its long-poll hold time.
            await queue.Reader.WaitToReadAsync(timeout.Token);
            while (queue.Reader.TryRead(out string? message))
                messages.Add(JsonNode.Parse(message)!);
        }
        catch (OperationCanceledException)
        {
        }
        return JsonSerializer.Serialize(new { C = NextMessageId(), M = messages });
    }

    private string Invoke(JsonNode call)
    {
        string method = (string)call["M"]!;
        JsonArray args = call["A"]!.AsArray();
        Console.WriteLine($"hub: {method} {args.ToJsonString()}");
        Calls.Add($"{method} {args.ToJsonString()}");

        object? result;
        switch (method)
        {
            case "AccessIORequest":
                bool granted = _cards.Contains((string)args[1]!);
                Console.WriteLine("hub: card " + (granted ? "granted" : "not on the list"));
                result = new { Granted = granted, AccessDate = DateTime.Now };
                break;
            case "AccessIOPing":
                result = "pong";
                break;
            case "PanelCount":
                result = PanelCount;
                break;
            case "AccessLog":
                if (args.Count > 0)
                    lock (AccessLog)
                        AccessLog.AddRange(args[0]!.AsArray().Select(e => e!.DeepClone()));
                result = new { Ok = AccessLogOk, Message = AccessLogOk ? "" : "refused" };
                break;
            case "GrantedListRequest":
                DateTime since = args[0]!.GetValue<DateTime>();
                result = _listChanged > since
                    ? _cards.Select((card, i) => new { Id = i + 1, Card = card, End = _listChanged.AddDays(30), Deleted = false, InCount = 0, OutCount = 0 })
                    : Array.Empty<object>();
                break;
            case "OpenDoorResponse":
                result = null;
                break;
            default:
                return JsonSerializer.Serialize(new { I = (string)call["I"]!, E = $"'{method}' is not a method of HardwareHub" });
        }
        return JsonSerializer.Serialize(new { I = (string)call["I"]!, R = result });
    }
}
