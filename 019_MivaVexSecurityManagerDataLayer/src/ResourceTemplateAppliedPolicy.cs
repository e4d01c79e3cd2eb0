/*
 * Join entity linking one resource template to one policy by their ids, with navigation properties
 * to both sides.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class ResourceTemplateAppliedPolicy
    {
        public int Id { get; set; }
        public int ResourceTemplateId { get; set; }
        public int PolicyId { get; set; }
    
        public virtual Policy Policy { get; set; }
        public virtual ResourceTemplate ResourceTemplate { get; set; }
    }
}
