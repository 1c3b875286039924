namespace HMITicket.DB.Model;

/// <summary>
/// A pass from the hub's granted list, with the counts of its uses in each direction.
/// </summary>
public class GrantedList
{
    public int Id { get; set; }
    public DateTime End { get; set; }
    public bool Deleted { get; set; }
    public int InCount { get; set; }
    public int OutCount { get; set; }
}
