/*
 * Policy options adding inactivity and flow-inclusion settings; the constructor sets the automatic
 * action to DeleteResource instead of the enum default the base class leaves.
 */
using MivaVex.SecurityManager.Base.Enums.Policies;

namespace MivaVex.SecurityManager.Base.Policies
{
    public class ExternalUsersExpirationPolicyOptions : PolicyOptions
    {
        public bool IsOnlyInactiveUsers { get; set; }

        public int UserInactiveDays { get; set; }

        public int IncludeUserInFlowMonths { get; set; }

        public ExternalUsersExpirationPolicyOptions()
        {
            AutomaticActionIfNotResolved = PolicyAutomaticActionTypeEnum.DeleteResource;
        }
    }
}
