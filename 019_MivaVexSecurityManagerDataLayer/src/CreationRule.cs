using MivaVex.SecurityManager.Base.Enums.Provisioning;

namespace MivaVex.SecurityManager.DataLayer
{
    public class CreationRule
    {
        /// <summary>
        /// Type is an int.
        /// </summary>
        public int Type { get; set; }
        public string NamingRule_Prefix { get; set; }
        public string NamingRule_Suffix { get; set; }
        /// <summary>
        /// One rule row is tied to one template.
        /// </summary>
        public int TemplateID { get; set; }         // the ID of the template the rules are bound to

        public virtual ResourceTemplate ResourceTemplate { get; set; }
    }
}
