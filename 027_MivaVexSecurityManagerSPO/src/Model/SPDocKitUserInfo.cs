using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// Names a user or SharePoint group: the principal's type and its identifier (a login name,
    /// or a group name for an SPGroup).
    /// </summary>
    public class SPDocKitUserInfo
    {
        public PrincipalTypeEnum Type { get; set; }

        public string Identifier { get; set; }
    }
}
