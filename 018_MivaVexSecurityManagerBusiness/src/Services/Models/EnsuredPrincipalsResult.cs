/*
 * Matches a list of people-picker principals against the principal records that were ensured for
 * them, and splits the picker entries into matched records and entries left without a match. The
 * constructor does the split once, so EnsuredPrincipals and PrincipalsThatFailedToEnsure stay
 * fixed afterwards. GetEnsuredPrincipal later looks up one picker entry in the matched list, using
 * the same rule. Teams must match on both name and ID, and other principal types on name alone,
 * all case-insensitively.
 */
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Services.Models
{
    public class EnsuredPrincipalsResult
    {
        public readonly List<PrincipalInfo> EnsuredPrincipals;
        public readonly List<PeoplePickerPrincipalDTO> PrincipalsThatFailedToEnsure;


        public EnsuredPrincipalsResult(IEnumerable<PeoplePickerPrincipalDTO> originalPrincipals, IEnumerable<PrincipalInfo> ensuredPrincipals)
        {
            EnsuredPrincipals = new List<PrincipalInfo>();
            PrincipalsThatFailedToEnsure = new List<PeoplePickerPrincipalDTO>();

            // A null ensured list is treated as empty, so every original principal then goes to
            // PrincipalsThatFailedToEnsure.
            populateEnsuredPrincipals(originalPrincipals, ensuredPrincipals?.ToList() ?? new List<PrincipalInfo>());
        }

        private void populateEnsuredPrincipals(IEnumerable<PeoplePickerPrincipalDTO> originalPrincipals, List<PrincipalInfo> ensuredPrincipalInfos)
        {
            foreach (var principal in originalPrincipals)
            {
                PrincipalInfo ensuredPrincipalInfo;

                if (principal.PrincipalType == PrincipalTypeEnum.Team)
                {
                    // The record's Id is compared as a string: a record with Id 42 matches only a
                    // picker entry whose Id is "42". A null Id gives null, which fails against any
                    // non-null picker Id.
                    ensuredPrincipalInfo = ensuredPrincipalInfos.FirstOrDefault(e => string.Equals(e.Name, principal.DisplayId, System.StringComparison.OrdinalIgnoreCase) &&
                                                                                    string.Equals(e.Id?.ToString(), principal.Id, System.StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    ensuredPrincipalInfo = ensuredPrincipalInfos.FirstOrDefault(e => string.Equals(e.Name, principal.DisplayId, System.StringComparison.OrdinalIgnoreCase));
                }

                if (ensuredPrincipalInfo == null)
                {
                    PrincipalsThatFailedToEnsure.Add(principal);
                    continue;
                }

                // Two picker entries with the same DisplayId resolve to the same first match,
                // which is then added twice.
                EnsuredPrincipals.Add(ensuredPrincipalInfo);
            }
        }

        public bool HasPrincipalsThatFailedToEnsure => PrincipalsThatFailedToEnsure.Any();

        public PrincipalInfo GetEnsuredPrincipal(PeoplePickerPrincipalDTO pplPickerUser)
        {
            PrincipalInfo ensuredPrincipalInfo;

            if (pplPickerUser.PrincipalType == PrincipalTypeEnum.Team)
            {
                ensuredPrincipalInfo = EnsuredPrincipals.FirstOrDefault(e => string.Equals(e.Name, pplPickerUser.DisplayId, System.StringComparison.OrdinalIgnoreCase) &&
                                                                                string.Equals(e.Id?.ToString(), pplPickerUser.Id, System.StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                ensuredPrincipalInfo = EnsuredPrincipals.FirstOrDefault(e => string.Equals(e.Name, pplPickerUser.DisplayId, System.StringComparison.OrdinalIgnoreCase));
            }

            // Returns null when no matched record fits, which includes every entry that failed to
            // ensure.
            return ensuredPrincipalInfo;
        }
    }
}
