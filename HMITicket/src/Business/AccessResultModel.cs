/*
 * Carries the outcome of one access check: whether it was granted and when.
 */
namespace HMITicket.Business
{
    public class AccessResultModel
    {
        public AccessResultModel()
        {
        }
        public AccessResultModel(bool granted, DateTime accessDate)
        {
            Granted = granted;
            AccessDate = accessDate;
        }

        public bool Granted { get; set; }
        public DateTime AccessDate { get; set; }
    }
}
