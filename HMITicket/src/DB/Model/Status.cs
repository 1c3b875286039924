namespace HMITicket.DB.Model;

/// <summary>
/// The one row that marks how far the hub sync has come.
/// </summary>
public class Status
{
    public int Id { get; set; }
    public DateTime LastAccessLogSent { get; set; }
    public DateTime LastWhitelistRequest { get; set; }
}
