namespace HMITicket.DB.Interfaces;

/// <summary>
/// Identifies this terminal to the hub.
/// </summary>
public class SystemInfo
{
    public string SerialCode { get; } = Environment.MachineName;
}
