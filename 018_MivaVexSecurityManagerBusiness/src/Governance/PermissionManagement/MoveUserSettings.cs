/*
 * Holds the settings for moving principals out of one source group into a list of destination
 * groups. It also records whether the source is an AD group and whether the principals are removed
 * from it. It can be filled through the setters or through the full constructor.
 */
using MivaVex.SecurityManager.Base.Model;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Governance.PermissionManagement
{
    public class MoveUserSettings
    {
        public string SourceGroup { get; set; }
        public bool SourceGroupIsADGroup { get; set; }
        public List<string> DestinationGroups { get; set; }
        public List<object> PrincipalIdentifiers { get; set; }
        public ClientObjectIdentity SpDocKitObjectIdentity { get; set; }
        public bool RemoveFromSource { get; set; }

        public MoveUserSettings()
        {

        }

        /// <summary>
        /// Each argument is copied into its matching property without checks, so null lists or a
        /// null identity stay null.
        /// </summary>
        public MoveUserSettings(string sourceGroup, bool sourceGroupIsADGroup, List<string> destinationGroups, List<object> principalIdentifiers, ClientObjectIdentity spDocKitObjectIdentity, bool removeFromSource)
        {
            SourceGroup = sourceGroup;
            SourceGroupIsADGroup = sourceGroupIsADGroup;
            DestinationGroups = destinationGroups;
            PrincipalIdentifiers = principalIdentifiers;
            SpDocKitObjectIdentity = spDocKitObjectIdentity;
            RemoveFromSource = removeFromSource;
        }
    }
}
