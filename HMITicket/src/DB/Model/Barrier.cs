/*
 * A barrier row; DeviceId ties it to its device, and deleting that device removes it.
 */
namespace HMITicket.DB.Model;

public class Barrier
{
    public int Id { get; set; }
    public int DeviceId { get; set; }
}
