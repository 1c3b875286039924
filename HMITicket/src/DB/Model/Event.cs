namespace HMITicket.DB.Model;

/// <summary>
/// An access log entry: When it happened and Upd, when it was last written.
/// </summary>
public class Event
{
    public int Id { get; set; }
    public DateTime When { get; set; }
    public DateTime Upd { get; set; }
}
