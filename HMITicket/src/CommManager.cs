/*
 * Keeps one static SignalR client connection to "HardwareHub" and offers the calls the rest of the
 * app needs: a ping, card access checks, a free spot count, pushing local access events and
 * pulling the granted list into the local database. InitAsync must run first. It builds the
 * connection with the device serial as a parameter, registers the server's "OpenDoor" handler,
 * hooks the Closed event and starts the connection. The other methods return early, false or -1
 * while the connection is null or not Connected. All state lives in static fields shared by every
 * caller.
 */
using HMITicket.Business;
using HMITicket.DB.Interfaces;
using HMITicket.DB.Model;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace HMITicket;
public class CommManager
{    
    /// <summary>
    /// Both stay null until InitAsync reaches a non-empty hub URL, and the null checks in every
    /// method rely on that.
    /// </summary>
    private static HubConnection? _connection;
    private static IHubProxy? _accessHub;

    private static SystemInfo? _info;
    private static ILogger<CommManager>? _logger;

    /// <summary>
    /// Passed to the HubConnection constructor as query string values: the serial code under
    /// "Identificador" and a fixed app name.
    /// </summary>
    private static Dictionary<string, string>? connectionParams;

    private static bool Connected = false;

    private static AccessIOApp? _app;

    public static void AttachApp(AccessIOApp app)
    {
        _app = app;
    }

    public static async Task InitAsync()
    {
        _info = new SystemInfo();

        connectionParams = new Dictionary<string, string>
        {
            { "Identificador", _info.SerialCode },
            { "app", "AccessIO" }
        };


        using (var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole() ))
        {
            _logger = loggerFactory.CreateLogger<CommManager>();
        }

        _logger.LogInformation("Identificador: " + _info.SerialCode);  
        var hubURL = ConfigManager.Instance.Server;

        // With no server configured it logs and returns, leaving the connection null, so every
        // later call returns early.
        if (string.IsNullOrEmpty(hubURL))
        {
            _logger.LogError("Hub URL is empty");
            return;
        }

        // The proxy and its handlers are set up before Start, because the client library does not
        // accept new hub proxies on a started connection.
        _connection = new HubConnection(hubURL, connectionParams);
        _accessHub = _connection.CreateHubProxy("HardwareHub");
        
        RegisterActions();

        _connection.Closed += _connection_Closed;    

        try
        {
            // The continuation does not observe the task's exception, so a failed start completes
            // normally here and shows up only in the status line below.
            await _connection.Start().ContinueWith(task => {
                if (!task.IsFaulted)
                {
                    _logger.LogInformation("Connection started");
                }
            });

            _logger.LogInformation($"Connect status: {_connection.State}");
            
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
        }
    }
    
    /// <summary>
    /// Runs on each Closed event and, after a 10 second pause, restarts the same connection,
    /// reusing the proxy and handlers set up in InitAsync.
    /// </summary>
    private static async void _connection_Closed()
    {
        if (_connection == null)
        {
            return;
        }
        try
        {
            await Task.Delay(10000);
            await _connection.Start().ContinueWith(task => {
                if (!task.IsFaulted)
                {
                    _logger.LogInformation("Connection started");
                }
            });

            _logger.LogInformation($"Reconnect status: {_connection.State}");
            
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
        }
    }

    public static async Task SendPing()
    {
        if (_connection == null)
        {
            return;
        }

        if (_connection.State == ConnectionState.Connected)
        {
            try
            {                
                string result = await _accessHub.Invoke<string>("AccessIOPing");                

                _logger.LogInformation("Value = " + result);
            }
            catch (Exception e)
            {
                _logger.LogError("Exception: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Returns the hub's Granted flag for a card read. False covers denied, uninitialised, not
    /// connected and a failed call alike, so callers cannot tell these apart.
    /// </summary>
    public static async Task<bool> SendAccessRequest(TipoLeituraCartoes tipoLeitura, string card, AcessoTipos acessoTipo)
    {
        try 
        {
            if (_connection == null)
            {
                return false;
            }

            if (_connection.State == ConnectionState.Connected)
            {                
                _logger.LogInformation($"[{tipoLeitura}] Card sent {card} direction {acessoTipo}");
                var result = await _accessHub.Invoke<AccessResultModel>("AccessIORequest", tipoLeitura, card, acessoTipo);
                if (result.Granted)
                {
                    _logger.LogInformation("Access Granted");
                }

                return result.Granted;         
            }
            else 
            {
                _logger.LogError("Not Connected");
            return false; 
            }
        }
        catch (Exception e)
        {
            _logger.LogError("Exception: " + e.Message);
        }
        return false;
    } 

    /// <summary>
    /// Returns the hub's PanelCount value, or -1 when there is no connection, it is not connected,
    /// or the call throws. A -1 must not be read as a real count.
    /// </summary>
    public static async Task<int> GetFreeSpotCount()
    {
        if (_connection == null)
        {
            return -1;
        }

        try
        {

            if (_connection.State != ConnectionState.Connected)
            {
                _logger.LogInformation("Not connected");
                return -1;   
            }                         
        
            int result = await _accessHub.Invoke<int>("PanelCount");
        
            _logger.LogInformation("Received: " + result.ToString());

            return result;
        }
        catch (Exception e)
        {
            _logger.LogError("Exception: " + e.Message);
            return -1;
        }

    }

    /// <summary>
    /// Replies to the server's OpenDoor call. When not connected, the reply is dropped and only a
    /// log line is written.
    /// </summary>
    private static async Task SendOpenDoorResponse(Result res)
    {
        if (_connection == null)
        {
            return;
        }

        if (_connection.State != ConnectionState.Connected)
        {
            _logger.LogError("Not Connected");
            return; 
        }

        await _accessHub.Invoke("OpenDoorResponse", res );            

    }

    public static async Task RequestInit()
    {
        if (_connection == null)
        {
            return;
        }

        if (_connection.State != ConnectionState.Connected)
        {
            _logger.LogError("Not Connected");
            return;
        }

        // Invokes "AccessLog" with no arguments and discards the returned Result.
        await _accessHub.Invoke<Result>("AccessLog");
    }

    public static async Task SendAccessLog()
    {
        if (_connection == null)
        {
            return;
        }

        if (_connection.State != ConnectionState.Connected)
        {
            _logger.LogError("Not Connected");
            return;
        }
        // A new database context is made per call and disposed when the method ends.
        using var _context = new AccessConfig.Data.DB2();

        // The time is taken before the events are read and the hub is called, so events written
        // while the sync is running have an Upd at or after it and go out in the next batch only.
        var requestTime = DateTime.Now;

        // Events are picked by their Upd timestamp from the last successful send up to the request
        // time; LastAccessLogSent only moves forward when the hub answers Ok, so a failed sync
        // resends the same rows next time.
        var registers = _context.Events.Where(b => b.Upd >= _context.Status.FirstOrDefault().LastAccessLogSent && b.Upd < requestTime).ToList();

        var result = await _accessHub.Invoke<Result>("AccessLog", registers );

        // Worked case: LastAccessLogSent is 10 and requestTime is 20. Events with Upd from 10 up
        // to just below 20 are sent. On Ok the mark moves to 20, so the next batch starts exactly
        // where this one ended.
        if (result.Ok)
        {
            _logger.LogInformation("Access Sync Suceeded");
            _context.Status.FirstOrDefault().LastAccessLogSent = requestTime;
            await _context.SaveChangesAsync();
        }
        else
        {
            _logger.LogInformation($"Access Sync Failed: {result.Message}");
        }          
    }

    /// <summary>
    /// Pulls granted-list entries since LastWhitelistRequest, upserts them locally and then
    /// advances that mark.
    /// </summary>
    public static async Task SendGrantedListRequest()
    {
        if (_connection == null)
        {
            return;
        }

        if (_connection.State != ConnectionState.Connected)
        {
            _logger.LogError("Not Connected");
            return;   
        }

        using var _context = new AccessConfig.Data.DB2();

        // The time is taken before the hub call, so entries changed on the server during the call
        // are requested again next time.
        var requestTime = DateTime.Now;

        var request =  await _accessHub.Invoke<List<GrantedList>>("GrantedListRequest", _context.Status.FirstOrDefault().LastWhitelistRequest);
        try 
        {
            if (request.Count > 0)
            {
                foreach (var r in request)
                {
                    if (_context.GrantedList.Contains(r))
                    {
                        // Update marks every property as modified, so the server's values replace
                        // the stored row, counters included.
                        _context.GrantedList.Update(r);
                    }
                    else
                    {
                        // Only new rows get their counters reset to zero before being added.
                        r.OutCount = 0;
                        r.InCount = 0;
                        _context.GrantedList.Add(r);
                    }                    
                }
            }
            // The mark advances even when the reply is empty. If saving throws, the mark is not
            // stored and the same range is asked for again.
            _context.Status.FirstOrDefault().LastWhitelistRequest = requestTime;
            await _context.SaveChangesAsync();
            _logger.LogInformation($"GrantedList updated. {request.Count} elements");
        }
        catch (Exception e)
        {
            _logger.LogError("Exception: " + e.Message);
            if (e.InnerException != null)
            {
                _logger.LogError("Inner Exception: " + e.InnerException.ToString());
            }
        }       
    }

    private static void RegisterActions()
    {
        // On the server's OpenDoor call it logs the barrier and answers with Ok set to true.
        _accessHub.On<BarrierType>("OpenDoor", async barrier =>
        {
            _logger.LogInformation("Opening Door " + barrier.ToString());
            
            await SendOpenDoorResponse(new Result{Ok = true});
        });       
    }
}
