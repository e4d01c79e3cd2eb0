/*
 * Wraps a SharePoint Group as a ClientPrincipal that exposes its id, login name and title. It adds
 * an owner that is looked up lazily and a cached set of member ids. Owner turns the group's owner
 * into a ClientUser or ClientGroup and stores the result. GetLightweightUserIds builds the id set
 * on its first call and skips the listed system accounts. Errors in either path are logged, not
 * rethrown. Email is always empty.
 */
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.SPO.AsyncSharePoint.Model
{
    public class ClientGroupLightWeight : ClientPrincipal
    {
        private readonly Group _group;

        readonly ClientContext _context;
        private ClientPrincipal _owner;
        /// <summary>
        /// Null until GetLightweightUserIds first runs; after that the same set is returned on
        /// every call.
        /// </summary>
        private HashSet<int> _userIds;

        // Exclude these general Office 365 users that if not excluded, code would break
        // which breaks the ability to get users of a lightweight group
        private readonly HashSet<string> _integritySystemAccounts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            @"SHAREPOINT\system",
        };

        public ClientGroupLightWeight(Group group, ClientContext context)
        {
            _context = context;
            _group = group;
            // Name is copied once from the title here and can then be set on its own, apart from
            // the Group.
            Name = _group.Title;
        }

        public override int ID
        {
            get { return _group.Id; }
        }

        public override string LoginName
        {
            get { return _group.LoginName; }
        }
        public override string Name { get; set; }

        public override string Email
        {
            // Not available in light weight information
            get { return ""; }
        }

        public ClientPrincipal Owner
        {
            get
            {
                // A null owner is never stored as a result, so a failed lookup is tried again on
                // each access.
                if (_owner != null)
                {
                    return _owner;
                }

                ClientPrincipal clientPrincipal = null;
                try
                {
                    if (_group.Owner.TypedObject is User)
                    {
                        clientPrincipal = new ClientUser(_group.Owner.TypedObject as User, _context);
                    }
                    else
                    {
                        // Anything that is not a User takes this path; the 'as Group' cast yields
                        // null for any other type.
                        clientPrincipal = new ClientGroup(_group.Owner.TypedObject as Group, _context);
                    }
                }
                catch (Exception e)
                {
                    LogManager.WriteException(e, "", false);
                }

                _owner = clientPrincipal;

                return clientPrincipal;
            }
        }

        public HashSet<int> GetLightweightUserIds()
        {
            if (_userIds == null)
            {
                try
                {
                    // The set is assigned before the loop, so if the loop throws partway through,
                    // the partial set stays cached and is returned by later calls.
                    _userIds = new HashSet<int>();

                    foreach (User user in _group.Users)
                    {
                        // The set's comparer ignores case, so login names that differ only in case
                        // are skipped as well.
                        if (_integritySystemAccounts.Contains(user.LoginName))
                        {
                            continue;
                        }

                        _userIds.Add(user.Id);
                    }
                }
                catch (Exception e)
                {
                    LogManager.WriteException(e, "", false);
                }
            }

            return _userIds;
        }

        /// <summary>
        /// Only available when is not using a lightweight UserCollection.
        /// Use <see cref="GetLightweightUserIds"/>.
        /// </summary>
        public UserCollection Users
        {
            get { return _group.Users; }
        }
    }
}
