/*
 * Read-only report row contract with the principal type and an external user flag. The sign-in,
 * deleted and artificial group values are nullable and may be absent.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface IUserIconFormatter
    {
        PrincipalTypeEnum PrincipalType { get; }

        bool IsExternalUser { get; }

        bool? SignInEnabled { get; }

        bool? IsDeleted { get; }

        [TypeScriptIsNullable]
        ArtificialGroupTypeEnum? ArtificialGroupType { get; }
    }
}
