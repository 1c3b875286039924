/*
 * A device row holding only its generated id; barriers point at it.
 */
namespace HMITicket.DB.Model;

public class Device
{
    public int Id { get; set; }
}
