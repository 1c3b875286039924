/*
 * Drives the access-control I/O. Card tokens from the hardware manager go to the server for a
 * grant decision, and that result, together with digital-input edges from REX buttons or
 * photocells, switches the digital output and five relays. Startup must run first: it prepares
 * storage and configuration, initializes CommManager and, off Windows, subscribes to the hardware
 * events. Start then runs a background loop that syncs with the server every minute. Both event
 * handlers share lastCard, lastCardTime and accessAuthorized, so a granted card opens a window of
 * READER_WalkingTime in which a photocell edge ends the opening instead of signalling denial.
 */
using HMITicket.DB;
using HMITicket.Hardware;
using Locker.Hardware;
using AccessConfig.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace HMITicket.Business;

public class AccessIOApp
{
    /// <summary>
    /// Set by the constructor, so it refers to the most recently created instance.
    /// </summary>
    public static AccessIOApp? Instance { get; private set; }

    private ILogger<AccessIOApp> _logger;
    /// <summary>
    /// Created only by Startup on non-Windows systems; on Windows it stays null, so every relay
    /// request fails inside RequestRelay and is only logged.
    /// </summary>
    private HardwareManager _manager;

    /// <summary>
    /// Thread running StateRun; it is not marked as background, so its endless loop keeps the
    /// process alive.
    /// </summary>
    private Thread inner;

    /// <summary>
    /// Time of the last card that passed the repeat filter; HandleTokenAsync uses it to reject fast
    /// repeats and HandleDINAsync uses it for the walking-time window.
    /// </summary>
    private DateTime lastCardTime = DateTime.Now;

    /// <summary>
    /// Starts empty, so the first card passes the repeat check unless its token is itself empty.
    /// </summary>
    private string lastCard = "";
    /// <summary>
    /// True after the server granted the last card and false after a denial, or once
    /// READER_WalkingTime has passed since that card; only the photocell branches act on it.
    /// </summary>
    private bool accessAuthorized = false;

    public AccessIOApp()
    {
        using ILoggerFactory loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
        _logger = loggerFactory.CreateLogger<AccessIOApp>();
        Instance = this;
    }

    public void Start()
    {
        inner = new(StateRun);
        inner.Start();
    }

    /// <summary>
    /// The service's loop: hub sync and database clean-up, then a pause.
    /// </summary>
    private void StateRun()
    {
        // The loop never ends. Each step blocks in order, and any exception (Wait wraps task
        // failures in AggregateException) skips the remaining steps of that pass, is logged, and
        // the loop still sleeps before retrying.
        while (true)
        {
            try
            {
                CommManager.SendPing().Wait();
                CommManager.SendGrantedListRequest().Wait();
                CommManager.SendAccessLog().Wait();
                DBContext.DatabaseCleanupAsync().Wait();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Sync failed");
            }
            // The minute is counted after the pass finishes, so passes start one minute plus the
            // sync time apart.
            Thread.Sleep(60000);
        }
    }

    /// <summary>
    /// Order matters: the database must be migrated before EnsureDefaults seeds config rows and
    /// Load reads every writable ConfigManager property back and applies the IP settings; the
    /// handlers read ConfigManager, so they are attached last.
    /// </summary>
    public void Startup()
    {
        //Create Directories
        if (!Directory.Exists("files"))
        {
            Directory.CreateDirectory(@"./files");
        }
        using DB2 db = new();
        db.Database.Migrate();
        ConfigManager.EnsureDefaults();
        ConfigManager.Load();

        //Request Server
        CommManager.InitAsync().Wait();
        // Gives CommManager a reference to this instance.
        CommManager.AttachApp(this);

        //Init Hardware
        if (OperatingSystem.IsWindows())
            return;
        // The serial port setting comes from the application configuration, not from
        // ConfigManager.
        _manager = new HardwareManager(Program.Configuration["Serial"]);
        _manager.TokenReceived += HandleTokenAsync;
        _manager.DINReceived += HandleDINAsync;
    }

    /// <summary>
    /// Handles edges on the two digital inputs; DIN0 uses the IN1 settings and the DIN_A reader
    /// mapping, DIN1 uses IN2 and DIN_B.
    /// </summary>
    private async void HandleDINAsync(object? sender, DINReceivedEventArgs e)
    {
        _logger.LogInformation($"[{e.ID}] -> {e.Status}");

        //cartão quente demorar mais de x tempo a chegar à porta demore mais de x de decisão
        if ((DateTime.Now - lastCardTime).TotalMilliseconds > ConfigManager.Instance.READER_WalkingTime)
            accessAuthorized = false;
        // The check above clears accessAuthorized once READER_WalkingTime has elapsed since the
        // last card. For example, with 2000 ms, a card granted at t=0 and a photocell edge at 1500
        // ms ends the opening, while an edge at 2500 ms is handled as unauthorized.
        switch (e.ID)
        {
            case DINOrigin.DIN0:
                // A REX input opens on its active edge regardless of any card state.
                if (ConfigManager.Instance.IN1_Type == InType.REX)
                {
                    // For REX the active level is LOW with POSITIVE polarity and HIGH with
                    // NEGATIVE; the photocell branch uses the opposite levels.
                    if ((ConfigManager.Instance.IN1_Polarity == InPolarity.POSITIVE && e.Status == PinState.LOW)
                        || (ConfigManager.Instance.IN1_Polarity == InPolarity.NEGATIVE && e.Status == PinState.HIGH))
                    {
                        //Disable Relays
                        await DisableActivationsAsync(OutActivation.ALL);
                        //Operate on Initial Mode
                        OutActivation act = ConfigManager.GetActivations(ReaderActivation.DIN_A);
                        // ALWAYS pulses every output mapped to DIN_A, ignoring each output's
                        // configured mode.
                        await OperateOnActivationsAsync(act, OutMode.ALWAYS);
                    }
                }
                else if (ConfigManager.Instance.IN1_Type == InType.PHOTOCELL)
                {
                    if ((ConfigManager.Instance.IN1_Polarity == InPolarity.POSITIVE && e.Status == PinState.HIGH)
                        || (ConfigManager.Instance.IN1_Polarity == InPolarity.NEGATIVE && e.Status == PinState.LOW))
                    {
                        // With no authorized card, crossing the photocell turns everything off and
                        // pulses only the DIN_A outputs whose mode is DENIED or ALWAYS.
                        if (!accessAuthorized)
                        {
                            //Disable Relays
                            await DisableActivationsAsync(OutActivation.ALL);
                            OutActivation act = ConfigManager.GetActivations(ReaderActivation.DIN_A);
                            await OperateOnActivationsAsync(act, OutMode.DENIED);
                        }
                        else if ((DateTime.Now - lastCardTime).TotalMilliseconds < ConfigManager.Instance.READER_WalkingTime)
                        {
                            //continue operation
                            if (accessAuthorized)
                            {
                                //Disable Relays
                                OutActivation act = ConfigManager.GetActivations(ReaderActivation.DIN_A);
                                // Within the window after a granted card, only the DIN_A outputs
                                // are switched off, ending the opening the card started.
                                await DisableActivationsAsync(act);
                            }
                            else
                            {
                                //Operate on Initial Mode
                                //Disable Relays
                                await DisableActivationsAsync(OutActivation.ALL);
                                OutActivation act = ConfigManager.GetActivations(ReaderActivation.DIN_A);
                                await OperateOnActivationsAsync(act, OutMode.DENIED);
                            }

                        }
                    }
                }
                break;
            // Same rules as DIN0, using IN2_Type, IN2_Polarity and the DIN_B mapping.
            case DINOrigin.DIN1:
                if (ConfigManager.Instance.IN2_Type == InType.REX)
                {
                    if ((ConfigManager.Instance.IN2_Polarity == InPolarity.POSITIVE && e.Status == PinState.LOW)
                        || (ConfigManager.Instance.IN2_Polarity == InPolarity.NEGATIVE && e.Status == PinState.HIGH))
                    {
                        //Disable Relays
                        await DisableActivationsAsync(OutActivation.ALL);
                        //Operate on Initial Mode
                        OutActivation act = ConfigManager.GetActivations(ReaderActivation.DIN_B);
                        await OperateOnActivationsAsync(act, OutMode.ALWAYS);
                    }
                }
                else if (ConfigManager.Instance.IN2_Type == InType.PHOTOCELL)
                {
                    if ((ConfigManager.Instance.IN2_Polarity == InPolarity.POSITIVE && e.Status == PinState.HIGH)
                        || (ConfigManager.Instance.IN2_Polarity == InPolarity.NEGATIVE && e.Status == PinState.LOW))
                    {
                        if (!accessAuthorized)
                        {
                            //Disable Relays
                            await DisableActivationsAsync(OutActivation.ALL);
                            OutActivation act = ConfigManager.GetActivations(ReaderActivation.DIN_B);
                            await OperateOnActivationsAsync(act, OutMode.DENIED);
                        }
                        else if ((DateTime.Now - lastCardTime).TotalMilliseconds < ConfigManager.Instance.READER_WalkingTime)
                        {
                            //continue operation
                            if (accessAuthorized)
                            {
                                //Disable Relays
                                OutActivation act = ConfigManager.GetActivations(ReaderActivation.DIN_B);
                                await DisableActivationsAsync(act);
                            }
                            else
                            {
                                //Operate on Initial Mode
                                //Disable Relays
                                await DisableActivationsAsync(OutActivation.ALL);
                                OutActivation act = ConfigManager.GetActivations(ReaderActivation.DIN_B);
                                await OperateOnActivationsAsync(act, OutMode.DENIED);
                            }
                        }
                    }
                }
                break;
            default:
                // Any other input ID is only printed and changes no output.
                Console.WriteLine($"Failed -> {e.ID}");
                break;
        }
    }

    /// <summary>
    /// Sends one off request (status 0, timeout 0) per flagged output, in the order DOUT, relay 1
    /// to 5; DOUT uses index 128 and relays 1 to 5 use indexes 0 to 4.
    /// </summary>
    private async Task DisableActivationsAsync(OutActivation act)
    {
        if (act.HasFlag(OutActivation.DOUT))
        {
            await RequestRelay(128, 0, 0);
        }
        if (act.HasFlag(OutActivation.RELAY1))
        {
            await RequestRelay(0, 0, 0);
        }
        if (act.HasFlag(OutActivation.RELAY2))
        {
            await RequestRelay(1, 0, 0);
        }
        if (act.HasFlag(OutActivation.RELAY3))
        {
            await RequestRelay(2, 0, 0);
        }
        if (act.HasFlag(OutActivation.RELAY4))
        {
            await RequestRelay(3, 0, 0);
        }
        if (act.HasFlag(OutActivation.RELAY5))
        {
            await RequestRelay(4, 0, 0);
        }
    }

    /// <summary>
    /// In ALWAYS mode every flagged output is pulsed for its OnTime. In any other mode an output
    /// fires only if its configured mode equals the requested one or is ALWAYS. Example: with
    /// REL1_Mode AUTHORIZED and REL2_Mode DENIED, a denied card whose reader maps to both relays
    /// pulses only relay 2.
    /// </summary>
    private async Task OperateOnActivationsAsync(OutActivation act, OutMode mode = OutMode.ALWAYS)
    {
        Console.WriteLine($"Access {act} {mode}");
        if (mode == OutMode.ALWAYS)
        {
            if (act.HasFlag(OutActivation.DOUT))
            {
                await RequestRelay(128, 1, ConfigManager.Instance.DOUT_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY1))
            {
                await RequestRelay(0, 1, ConfigManager.Instance.REL1_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY2))
            {
                await RequestRelay(1, 1, ConfigManager.Instance.REL2_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY3))
            {
                await RequestRelay(2, 1, ConfigManager.Instance.REL3_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY4))
            {
                await RequestRelay(3, 1, ConfigManager.Instance.REL4_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY5))
            {
                await RequestRelay(4, 1, ConfigManager.Instance.REL5_OnTime);
            }
        }
        else
        {
            if (act.HasFlag(OutActivation.DOUT))
            {
                if (ConfigManager.Instance.DOUT_Mode == mode || ConfigManager.Instance.DOUT_Mode == OutMode.ALWAYS)
                    await RequestRelay(128, 1, ConfigManager.Instance.DOUT_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY1))
            {
                if (ConfigManager.Instance.REL1_Mode == mode || ConfigManager.Instance.REL1_Mode == OutMode.ALWAYS)
                    await RequestRelay(0, 1, ConfigManager.Instance.REL1_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY2))
            {
                if (ConfigManager.Instance.REL2_Mode == mode || ConfigManager.Instance.REL2_Mode == OutMode.ALWAYS)
                    await RequestRelay(1, 1, ConfigManager.Instance.REL2_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY3))
            {
                if (ConfigManager.Instance.REL3_Mode == mode || ConfigManager.Instance.REL3_Mode == OutMode.ALWAYS)
                    await RequestRelay(2, 1, ConfigManager.Instance.REL3_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY4))
            {
                if (ConfigManager.Instance.REL4_Mode == mode || ConfigManager.Instance.REL4_Mode == OutMode.ALWAYS)
                    await RequestRelay(3, 1, ConfigManager.Instance.REL4_OnTime);
            }
            if (act.HasFlag(OutActivation.RELAY5))
            {
                if (ConfigManager.Instance.REL5_Mode == mode || ConfigManager.Instance.REL5_Mode == OutMode.ALWAYS)
                    await RequestRelay(4, 1, ConfigManager.Instance.REL5_OnTime);
            }
        }
    }

    /// <summary>
    /// The timeout is logged multiplied by 100 as milliseconds, so REL1_OnTime 20 is logged as 2000
    /// ms. Exceptions are logged and swallowed, so callers go on to the next output.
    /// </summary>
    public async Task RequestRelay(int idx, int status, int timeout = 0)
    {
        try
        {
            _logger.LogInformation($"Requesting relay {idx} in mode {status} and timeout {timeout * 100} ms");
            await _manager.RequestRelay(idx, status, timeout);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed");
        }
    }

    /// <summary>
    /// Handles a card read: filters fast repeats, asks the server for a decision, records it for
    /// the photocell logic, then turns all outputs off and pulses the outputs mapped to the reader
    /// the card came from.
    /// </summary>
    private async void HandleTokenAsync(object? sender, TokenReceivedEventArgs e)
    {
        // Only the same token is filtered; with READER_TimeBetweenCards 5000, the same card read
        // again after 3 s is ignored, while a different card is always processed.
        if (lastCard.Equals(e.Token))
        {
            //Is a faster card
            if ((DateTime.Now - lastCardTime).TotalMilliseconds < ConfigManager.Instance.READER_TimeBetweenCards)
            {
                _logger.LogInformation($"[{e.Origin}] -> Card {e.Token} rejected");
                return;
            }
        }
        // A rejected repeat returns before this, so lastCardTime keeps the time of the last
        // accepted read and the repeat window is not extended.
        lastCard = e.Token;
        lastCardTime = DateTime.Now;
        _logger.LogInformation($"[{e.Origin}] -> {e.Token}");

        OutMode accessMode = OutMode.ALWAYS;
        // Tokens longer than 20 characters are sent as the OCR type, others as DEC; FormatToken
        // normalizes the token and CheckAccessType maps the reader's IN, OUT or BOTH setting to
        // entry, exit or undefined. Input events can run while this call is awaited.
        if (await CommManager.SendAccessRequest(e.Token.Length > 20 ? TipoLeituraCartoes.CARTAO_OCR : TipoLeituraCartoes.CARTAO_DEC, ConfigManager.FormatToken(e.Origin, e.Token), ConfigManager.CheckAccessType(e.Origin)))
        {
            _logger.LogInformation($"[{e.Origin}] -> Card {e.Token} allowed");
            accessMode = OutMode.AUTHORIZED;
            // Opens the walking-time window that lets a photocell edge close the outputs instead
            // of signalling denial.
            accessAuthorized = true;
        }
        else
        {
            _logger.LogInformation($"[{e.Origin}] -> Card {e.Token} denied");
            accessMode = OutMode.DENIED;
            accessAuthorized = false;
        }

        //Always disable
        await DisableActivationsAsync(OutActivation.ALL);

        // Each token origin maps to the reader activation of the same name, which selects the
        // outputs to pulse.
        switch (e.Origin)
        {
            case TokenOrigin.RS232A:
                OutActivation rs232A = ConfigManager.GetActivations(ReaderActivation.RS232A);
                await OperateOnActivationsAsync(rs232A, accessMode);
                break;
            case TokenOrigin.RS232B:
                OutActivation rs232B = ConfigManager.GetActivations(ReaderActivation.RS232B);
                await OperateOnActivationsAsync(rs232B, accessMode);
                break;
            case TokenOrigin.WIEGAND_A:
                OutActivation wiegandA = ConfigManager.GetActivations(ReaderActivation.WIEGAND_A);
                await OperateOnActivationsAsync(wiegandA, accessMode);
                break;
            case TokenOrigin.WIEGAND_B:
                OutActivation wiegandB = ConfigManager.GetActivations(ReaderActivation.WIEGAND_B);
                await OperateOnActivationsAsync(wiegandB, accessMode);
                break;
            // For an unknown origin all outputs have already been switched off and none are
            // pulsed.
            default:
                Console.WriteLine($"Failed -> {e.Origin}");
                break;
        }
    }
}
