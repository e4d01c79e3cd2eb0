/*
 * Role definition ID, name and base permissions as a long.
 */
namespace MivaVex.SecurityManager.SPO.Model
{
    public interface IRoleDefinitionInfo
    {
        int ID { get;}
        long BasePermissionsId { get; }
        string Name { get;} 
    }
}
