/*
 * Plain data holder for a security group's id, login name and display name.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class SecurityGroupInfo
    {
        public int ID { get; set; }
        public string LoginName { get; set; }
        public string DisplayName { get; set; }
    }
}
