/*
 * Abstract grid row for a user that fixes EntityType to User and defaults PrincipalType to User,
 * with Username and Email as columns 2 and 3. Equality and hashing use only DatabaseId. Two rows
 * of the same concrete type with the same DatabaseId are therefore one key in sets and
 * dictionaries, even if their other fields differ.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.BaseModels.BaseGridModels
{
    [TypeScript]
    public abstract class BaseUserViewModel : GridRowData, IUserIconFormatter
    {
        public override EntityTypeEnum EntityType => EntityTypeEnum.User;

        [EmailColumnDefinition(Position = 3, MinWidth = 300)]
        public virtual string Email { get; set; }

        [ColumnDefinition(Position = 2, MinWidth = 250)]
        public virtual string Username { get; set; }

        public virtual bool IsExternalUser { get; set; }

        [TypeScriptIsNullable]
        public virtual bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; } = PrincipalTypeEnum.User;

        protected bool Equals(BaseUserViewModel other)
        {
            return DatabaseId == other.DatabaseId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Comparing exact runtime types keeps an instance of one subclass from equaling
            // another subclass's row with the same DatabaseId.
            if (obj.GetType() != GetType()) return false;
            return Equals((BaseUserViewModel)obj);
        }

        public override int GetHashCode()
        {
            // This stays consistent with Equals because equal rows share DatabaseId. For example,
            // DatabaseId 2 hashes to 794, and large ids wrap around in the default unchecked
            // context.
            return DatabaseId.GetHashCode() * 397;
        }
    }
}
