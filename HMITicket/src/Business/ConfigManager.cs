using AccessConfig.Data;
using HMITicket.Hardware;
using System.Diagnostics;
using System.Net;
using System.Text;

namespace HMITicket.Business;

public class ConfigManager
{
    public static ConfigManager Instance = new();
    public static ConfigManager GetInstance()
    {
        return Instance;
    }

    //ETHERNET - NIC
    public string Server { get; set; } = "https://portal.example/";
    public string IPAddress { get; set; } = "192.168.1.200";
    public string IPMask { get; set; } = "255.255.255.0";
    public string IPGateway { get; set; } = "192.168.1.1";
    public string IPDNS { get; set; } = "8.8.8.8";

    /// <summary>
    /// General Relay Settings More Info at Hardware Document
    /// </summary>
    public BoardMode BoardMode { get; set; }

    /// <summary>
    /// Select DIN 1 type More Info at Hardware Document
    /// </summary>
    public InType IN1_Type { get; set; }

    /// <summary>
    /// Select DIN 1 Polarity More Info at Hardware Document
    /// </summary>
    public InPolarity IN1_Polarity { get; set; }

    /// <summary>
    /// Defines DIN 1 access operation modes More Info at Hardware Document
    /// </summary>
    public InMode IN1_Mode { get; set; } = InMode.BOTH;

    /// <summary>
    /// Select DIN 2 type More Info at Hardware Document
    /// </summary>
    public InType IN2_Type { get; set; }

    /// <summary>
    /// Select DIN 2 Polarity More Info at Hardware Document
    /// </summary>
    public InPolarity IN2_Polarity { get; set; }
    /// <summary>
    /// Defines DIN 2 access operation modes More Info at Hardware Document
    /// </summary>
    public InMode IN2_Mode { get; set; } = InMode.BOTH;

    /// <summary>
    /// Defines Digital Output time to be TRUE More Info at Hardware Document
    /// </summary>
    public int DOUT_OnTime { get; set; } = 10;
    /// <summary>
    /// Defines Digital Output operational mode NOTE: If AUTORIZED or DENIED the Electric Driver needs to work on reverse mode More Info at Hardware Document
    /// </summary>
    public OutMode DOUT_Mode { get; set; }
    /// <summary>
    /// Defines Digital Output readers def More Info at Hardware Document
    /// </summary>
    public ReaderActivation DOUT_ReaderActivation { get; set; } = ReaderActivation.DIN_A | ReaderActivation.DIN_B;
    /// <summary>
    /// Defines Digital Output direction def More Info at Hardware Document
    /// </summary>
    public InMode DOUT_Type { get; set; } = InMode.BOTH;


    /// <summary>
    /// Defines if Ralay will repeat time to be TRUE More Info at Hardware Document
    /// </summary>
    public int REL1_OnTime { get; set; } = 20;
    /// <summary>
    /// Defines Relay 1 operational mode NOTE: If AUTORIZED or DENIED the Electric Driver needs to work on reverse mode More Info at Hardware Document
    /// </summary>
    public OutMode REL1_Mode { get; set; } = OutMode.AUTHORIZED;
    /// <summary>
    /// Defines Relay 1 readers def More Info at Hardware Document
    /// </summary>
    public ReaderActivation REL1_ReaderActivation { get; set; } = ReaderActivation.RS232A | ReaderActivation.RS232B | ReaderActivation.DIN_B;
    /// <summary>
    /// Defines Relay 1 direction def More Info at Hardware Document
    /// </summary>
    public InMode REL1_Type { get; set; } = InMode.BOTH;


    /// <summary>
    /// Defines if Ralay will repeat time to be TRUE More Info at Hardware Document
    /// </summary>
    public int REL2_OnTime { get; set; } = 30;
    /// <summary>
    /// Defines Relay 2 operational mode NOTE: If AUTORIZED or DENIED the Electric Driver needs to work on reverse mode More Info at Hardware Document
    /// </summary>
    public OutMode REL2_Mode { get; set; } = OutMode.DENIED;
    /// <summary>
    /// Defines Relay 2 readers def More Info at Hardware Document
    /// </summary>
    public ReaderActivation REL2_ReaderActivation { get; set; } = ReaderActivation.RS232A | ReaderActivation.RS232B | ReaderActivation.DIN_B;
    /// <summary>
    /// Defines Relay 2 direction def More Info at Hardware Document
    /// </summary>
    public InMode REL2_Type { get; set; } = InMode.BOTH;


    /// <summary>
    /// Defines if Ralay will repeat time to be TRUE More Info at Hardware Document
    /// </summary>
    public int REL3_OnTime { get; set; } = 40;
    /// <summary>
    /// Defines Relay 3 operational mode NOTE: If AUTORIZED or DENIED the Electric Driver needs to work on reverse mode More Info at Hardware Document
    /// </summary>
    public OutMode REL3_Mode { get; set; }
    /// <summary>
    /// Defines Relay 3 readers def More Info at Hardware Document
    /// </summary>
    public ReaderActivation REL3_ReaderActivation { get; set; } = ReaderActivation.WIEGAND_A | ReaderActivation.DIN_B;
    /// <summary>
    /// Defines Relay 3 direction def More Info at Hardware Document
    /// </summary>
    public InMode REL3_Type { get; set; } = InMode.BOTH;


    /// <summary>
    /// Defines if Ralay will repeat time to be TRUE More Info at Hardware Document
    /// </summary>
    public int REL4_OnTime { get; set; } = 50;
    /// <summary>
    /// Defines Relay 4 operational mode NOTE: If AUTORIZED or DENIED the Electric Driver needs to work on reverse mode More Info at Hardware Document
    /// </summary>
    public OutMode REL4_Mode { get; set; }
    /// <summary>
    /// Defines Relay 4 readers def More Info at Hardware Document
    /// </summary>
    public ReaderActivation REL4_ReaderActivation { get; set; } = ReaderActivation.WIEGAND_B | ReaderActivation.DIN_B;
    /// <summary>
    /// Defines Relay 4 direction def More Info at Hardware Document
    /// </summary>
    public InMode REL4_Type { get; set; } = InMode.BOTH;


    /// <summary>
    /// Defines if Ralay will repeat time to be TRUE More Info at Hardware Document
    /// </summary>
    public int REL5_OnTime { get; set; } = 60;
    /// <summary>
    /// Defines Relay 5 operational mode NOTE: If AUTORIZED or DENIED the Electric Driver needs to work on reverse mode More Info at Hardware Document
    /// </summary>
    public OutMode REL5_Mode { get; set; }
    /// <summary>
    /// Defines Relay 5 readers def More Info at Hardware Document
    /// </summary>
    public ReaderActivation REL5_ReaderActivation { get; set; } = ReaderActivation.DIN_B;
    /// <summary>
    /// Defines Relay 5 direction def More Info at Hardware Document
    /// </summary>
    public InMode REL5_Type { get; set; } = InMode.BOTH;


    /// <summary>
    /// Defines the walking time in x milliseconds are used to when active Photocell onty with Photocell at no use
    /// </summary>
    public int READER_WalkingTime { get; set; } = 2000;
    /// <summary>
    /// Defines reader time to re-read same card in x milliseconds
    /// </summary>
    public int READER_TimeBetweenCards { get; set; } = 5000;


    /// <summary>
    /// Select Reader Wiegand A type More Info at Hardware Document
    /// </summary>
    public InMode WIEGAND_A_Type { get; set; }
    /// <summary>
    /// Select Reader Wiegand B type More Info at Hardware Document
    /// </summary>
    public InMode WIEGAND_B_Type { get; set; }
    /// <summary>
    /// Select Reader RS232 A type More Info at Hardware Document
    /// </summary>
    public InMode RS232_A_Type { get; set; }
    /// <summary>
    /// Select Reader RS232 B type More Info at Hardware Document
    /// </summary>
    public InMode RS232_B_Type { get; set; } = InMode.OUT;

    public CardByteOrder WIEGAND_A_ByteOrder { get; set; }
    public CardByteOrder WIEGAND_B_ByteOrder { get; set; }
    public CardByteOrder RS232_A_ByteOrder { get; set; }
    public CardByteOrder RS232_B_ByteOrder { get; set; } = CardByteOrder.REVERSED;


    private ConfigManager()
    {
    }

    public static void EnforceIP()
    {
        //Change System IP
        try
        {
            if (!System.Net.IPAddress.TryParse(Instance.IPAddress, out _) || !System.Net.IPAddress.TryParse(Instance.IPMask, out _)
                || !System.Net.IPAddress.TryParse(Instance.IPGateway, out _) || !System.Net.IPAddress.TryParse(Instance.IPDNS, out _))
            {
                Console.Error.WriteLine("Failed to set ip: invalid address");
                return;
            }

            string cmd = $"mio-ethernet {Instance.IPAddress}/{ConvertMask(Instance.IPMask)} {Instance.IPGateway} {Instance.IPDNS}";
            Console.WriteLine("Setting command: " + cmd);

            using Process cmdProcess = new Process();
            cmdProcess.StartInfo.FileName = "mio-nmcli";
            cmdProcess.StartInfo.Arguments = cmd;
            cmdProcess.StartInfo.UseShellExecute = true;
            cmdProcess.StartInfo.WorkingDirectory = "/usr/bin/";
            cmdProcess.Start();
            cmdProcess.WaitForExit();

            Console.WriteLine($"Process exited with: {cmdProcess.ExitCode}");
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Failed to set ip: " + e.Message);
        }
    }

    private static int ConvertMask(string ipMask)
    {
        string[] arr = ipMask.Split(".");
        byte[] b = new byte[4];
        for (int i = 0; i < arr.Length; i++)
        {
            b[i] = byte.Parse(arr[i]);
        }

        IPAddress address = new(b);
        return Convert.ToString(address.Address, 2).Count(o => o == '1');
    }

    public static void Load()
    {
        //Load ConfigManager properties from db
        using DB2 db = new();

        System.Reflection.PropertyInfo[] props = Instance.GetType().GetProperties();

        foreach (var prop in props)
        {
            if (prop != null && prop.CanWrite)
            {
                var val = db.GetConfig(prop.Name);
                prop.SetValue(Instance, MyConvert.ChangeType(val, prop.PropertyType));
                Console.WriteLine($"Loading {prop.Name} -> {val}");
            }
        }

        EnforceIP();
    }

    public static void Save()
    {
        //Get ConfigManager properties and store on db
        using DB2 db = new();

        System.Reflection.PropertyInfo[] props = typeof(ConfigManager).GetProperties();

        foreach (var prop in props)
        {
            var val = prop.GetValue(Instance);
            Console.WriteLine($"Saving {prop.Name} -> {val}");
            db.SaveConfig(prop.Name, val.ToString(), false);
        }
    }

    public static void EnsureDefaults()
    {
        //Get ConfigManager properties and store on db
        using DB2 db = new();

        System.Reflection.PropertyInfo[] props = typeof(ConfigManager).GetProperties();

        foreach (var prop in props)
        {
            var val = prop.GetValue(Instance);
            Console.WriteLine($"Saving {prop.Name} -> {val}");
            db.SaveConfig(prop.Name, val.ToString(), true);
        }
    }

    internal static OutActivation GetActivations(ReaderActivation mode)
    {
        OutActivation output = OutActivation.NONE;
        if (Instance.DOUT_ReaderActivation.HasFlag(mode))
            output |= OutActivation.DOUT;
        if (Instance.REL1_ReaderActivation.HasFlag(mode))
            output |= OutActivation.RELAY1;
        if (Instance.REL2_ReaderActivation.HasFlag(mode))
            output |= OutActivation.RELAY2;
        if (Instance.REL3_ReaderActivation.HasFlag(mode))
            output |= OutActivation.RELAY3;
        if (Instance.REL4_ReaderActivation.HasFlag(mode))
            output |= OutActivation.RELAY4;
        if (Instance.REL5_ReaderActivation.HasFlag(mode))
            output |= OutActivation.RELAY5;

        Console.WriteLine($"Activations {output} {mode}");
        return output;
    }

    internal static AcessoTipos CheckAccessType(TokenOrigin origin)
    {
        switch (origin)
        {
            case TokenOrigin.WIEGAND_A:
                switch (Instance.WIEGAND_A_Type)
                {
                    case InMode.IN:
                        return AcessoTipos.Entrada;
                    case InMode.OUT:
                        return AcessoTipos.Saida;
                    case InMode.BOTH:
                    default:
                        return AcessoTipos.Indefinido;
                }
            case TokenOrigin.WIEGAND_B:
                switch (Instance.WIEGAND_B_Type)
                {
                    case InMode.IN:
                        return AcessoTipos.Entrada;
                    case InMode.OUT:
                        return AcessoTipos.Saida;
                    case InMode.BOTH:
                    default:
                        return AcessoTipos.Indefinido;
                }
            case TokenOrigin.RS232A:
                switch (Instance.RS232_A_Type)
                {
                    case InMode.IN:
                        return AcessoTipos.Entrada;
                    case InMode.OUT:
                        return AcessoTipos.Saida;
                    case InMode.BOTH:
                    default:
                        return AcessoTipos.Indefinido;
                }
            case TokenOrigin.RS232B:
                switch (Instance.RS232_B_Type)
                {
                    case InMode.IN:
                        return AcessoTipos.Entrada;
                    case InMode.OUT:
                        return AcessoTipos.Saida;
                    case InMode.BOTH:
                    default:
                        return AcessoTipos.Indefinido;
                }
            default:
                break;
        }
        return AcessoTipos.Indefinido;
    }

    internal static string FormatToken(TokenOrigin origin, string token)
    {
        if (token.EndsWith("0000"))
        {
            token = token.Substring(0, token.Length - 4);
        }

        switch (origin)
        {
            case TokenOrigin.WIEGAND_A:
                return token.Length > 12 ? SafeLeft(token, 7, Instance.WIEGAND_A_ByteOrder == CardByteOrder.REVERSED) : SafeLeft(token, 4, Instance.WIEGAND_A_ByteOrder == CardByteOrder.REVERSED);
            case TokenOrigin.WIEGAND_B:
                return token.Length > 12 ? SafeLeft(token, 7, Instance.WIEGAND_B_ByteOrder == CardByteOrder.REVERSED) : SafeLeft(token, 4, Instance.WIEGAND_B_ByteOrder == CardByteOrder.REVERSED);
            case TokenOrigin.RS232A:
                return SafeLeft(token, 0, Instance.RS232_A_ByteOrder == CardByteOrder.REVERSED);
            case TokenOrigin.RS232B:
                return SafeLeft(token, 0, Instance.RS232_B_ByteOrder == CardByteOrder.REVERSED);
            default:
                return token;
        }
    }

    private static string SafeLeft(string token, int byteCount, bool invert)
    {
        if (token.Length > 14)
            return token;
        try
        {
            byte[] result = Enumerable.Range(0, token.Length)
                 .Where(x => x % 2 == 0)
                 .Select(x => Convert.ToByte(token.Substring(x, 2), 16))
                 .ToArray();
            int count = byteCount == 0 ? result.Length : Math.Min(byteCount, result.Length);
            if (invert)
                Array.Reverse(result);
            var selected = new byte[count];
            if (byteCount == 0)
                Array.Copy(result, selected, result.Length);
            else
                Array.Copy(result, result.Length - count, selected, 0, count);
            StringBuilder builder = new(selected.Length * 2);
            foreach (byte b in selected)
            {
                builder.AppendFormat("{0:X2}", b);
            }
            return builder.ToString();
        }
        catch (Exception)
        {
            return token;
        }
    }
}
