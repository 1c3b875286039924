namespace HMITicket.DB.Interfaces;

/// <summary>
/// Outcome of a hub call.
/// </summary>
public class Result
{
    public bool Ok { get; set; }
    public string Message { get; set; }
}
