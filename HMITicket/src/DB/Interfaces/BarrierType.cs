namespace HMITicket.DB.Interfaces;

/// <summary>
/// The barrier that the hub's OpenDoor names, by its number.
/// </summary>
public enum BarrierType
{
}
