/*
 * Read-only identifier and display name of a user.
 */
namespace MivaVex.SecurityManager.SPO.Graph
{
    public interface IUserInfo
    {
        string Id { get; }
        string DisplayName { get; }
    }
}
