/*
 * Produces the text of a select command for an audit field selection.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Audit
{
    public interface IFieldSelector
    {
        string GenerateSelectCommand();
    }
}
