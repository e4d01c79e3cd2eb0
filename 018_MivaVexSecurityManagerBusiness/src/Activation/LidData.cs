/*
 * Plain holder pairing a user name with its LID value.
 */
namespace MivaVex.SecurityManager.Business.Activation
{
    public class LidData
    {
        public string Username { get; set; }
        public string LID { get; set; }
    }
}
