/*
 * Wraps a SharePoint Online client-side group so the security manager can read and change its
 * members, owner, membership settings and description through one CSOM client context. Member
 * changes and Update send their queued work to the server at once, while setters and SetOwner only
 * change the local object until Update runs. Group settings that were not fetched are loaded on
 * demand the first time a getter fails, and the owner is fetched once and cached. For sharing-link
 * groups, the display name and link kind come from the group's login name rather than its title,
 * and two static helpers pull the item and share ids out of such names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Utilities;
using JSonModels = MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Extensions;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class ClientGroup : ClientPrincipal
    {
        /// <summary>
        /// The CSOM group being wrapped; every read and write goes through it and the shared
        /// context below.
        /// </summary>
        private readonly Group _group;
        private readonly ClientContext _context;

        /// <summary>
        /// Cached owner wrapper; null means "not fetched yet" or "last fetch failed", so the Owner
        /// getter tries again.
        /// </summary>
        private ClientPrincipal _owner;
        private string _overridenGroupName;
        /// <summary>
        /// Set before parsing starts, so the login name is examined at most once per instance even
        /// when no link kind is found.
        /// </summary>
        private bool _sharingLinkDataEnsured;
        private SharingLinkKindEnum? _sharingLinkKind;

        public ClientGroup(Group group, ClientContext context)
        {
            _context = context;
            _group = group;
        }

        /// <summary>
        /// Parses the login name once and fills _sharingLinkKind and _overridenGroupName. Only
        /// names starting with "SharingLinks." (any case) are considered. The kind is the text from
        /// position 50 up to the next '.'; for example, if that '.' is at index 58, the 8
        /// characters at 50–57 are parsed by Enum.TryParse. If they don't match a
        /// SharingLinkKindEnum value, both fields stay null.
        /// </summary>
        private void ensureSharingLinkData()
        {
            if (_sharingLinkDataEnsured)
            {
                return;
            }

            _sharingLinkDataEnsured = true;
            const int startIndex = 50;
            if (_group.LoginName.StartsWith("SharingLinks.", StringComparison.OrdinalIgnoreCase))
            {
                int index2 = _group.LoginName.IndexOf('.', startIndex);
                // IndexOf returns -1 when there is no further '.', so any value below startIndex
                // means no kind segment.
                if (index2 < startIndex)
                {
                    return;
                }

                if (Enum.TryParse(_group.LoginName.Substring(startIndex, index2 - startIndex),
                    out SharingLinkKindEnum sharingLinkKind))
                {
                    _sharingLinkKind = sharingLinkKind;
                    // The enum's description becomes the name shown by Name in place of the group
                    // title.
                    _overridenGroupName = sharingLinkKind.GetDescription();
                }
            }
        }

        /// <summary>
        /// The members loaded on the group, each wrapped with the group's context.
        /// </summary>
        public IEnumerable<ClientUser> Users => _group.Users.Select(u => new ClientUser(u, _context));

        /// <summary>
        /// All AddUser calls are queued first and sent with one Update and one query, so the whole
        /// batch costs a single round trip.
        /// </summary>
        public void AddMembers(IEnumerable<ClientUser> users)
        {
            foreach (var user in users)
            {
                _group.Users.AddUser(user.User);
            }

            _group.Update();
            _context.ExecuteQueryCustomMivaVex();
        }

        public void AddMember(ClientUser user)
        {
            _group.Users.AddUser(user.User);
            _group.Update();
            _context.ExecuteQueryCustomMivaVex();
        }

        public void AddMember(string identifier)
        {
            // EnsureUser on the root web resolves the identifier and adds the user to the site
            // collection if needed, in the same query as the group change.
            User addedUser = _context.Site.RootWeb.EnsureUser(identifier);
            _group.Users.AddUser(addedUser);
            _group.Update();
            _context.ExecuteQueryCustomMivaVex();
        }

        public void RemoveMember(ClientUser user)
        {
            // Unlike the add methods, no _group.Update call is made; the removal from the
            // collection is sent by the query alone.
            _group.Users.Remove(user.User);
            _context.ExecuteQueryCustomMivaVex();
        }

        /// <summary>
        /// Checks membership by asking the server for the user's ID within this group. A "User
        /// cannot be found." error is read as "not a member" and returns false, while any other
        /// error is rethrown to the caller.
        /// </summary>
        public bool ContainsMember(ClientUser user)
        {
            try
            {
                var clientUser = _group.Users.GetById(user.ID);
                _context.Load(clientUser);
                _context.ExecuteQueryCustomMivaVex();
                return clientUser != null;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("User cannot be found."))
                { return false; }

                throw;
            }
        }

        /// <summary>
        /// Same check, but any error is logged and reported as "not a member", so callers cannot
        /// tell a failure from a true negative.
        /// </summary>
        public bool ContainsMemberIgnoreErrors(ClientUser user)
        {
            try
            {
                return ContainsMember(user);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex);
                return false;
            }
        }

        public SharingLinkKindEnum? GroupSharingLinkKind
        {
            get
            {
                ensureSharingLinkData();
                return _sharingLinkKind;
            }
        }

        public override string LoginName => _group.LoginName;

        /// <summary>
        /// Returns the sharing-link description when one was parsed, otherwise the group title. The
        /// setter writes Title only, so for a sharing-link group the getter keeps returning the
        /// derived name; ActualGroupName always gives the stored title.
        /// </summary>
        public override string Name
        {
            get
            {
                ensureSharingLinkData();
                if (!String.IsNullOrEmpty(_overridenGroupName))
                { return _overridenGroupName; }

                return _group.Title;
            }
            set
            {
                _group.Title = value;
            }
        }

        public string ActualGroupName => _group.Title;

        public override string Email => "";

        public override int ID => _group.Id;

        /// <summary>
        /// Loads the owner's Id, LoginName, PrincipalType and Title only when they are not already
        /// on the group, then wraps it as a ClientUser if it is a user and as a ClientGroup
        /// otherwise. The result is cached. On any error the exception is logged and null is both
        /// cached and returned, so the next call fetches again.
        /// </summary>
        public ClientPrincipal Owner
        {
            get
            {
                if (this._owner != null)
                {
                    return this._owner;
                }
                ClientPrincipal updateValue = null;
                try
                {
                    if (!_group.IsObjectPropertyInstantiated("Owner"))
                    {
                        _context.Load(_group.Owner,
                            x => x.Id,
                            x => x.LoginName,
                            x => x.PrincipalType,
                            x => x.Title);
                        _context.ExecuteQueryCustomMivaVex();
                    }

                    if (_group.Owner.TypedObject is User)
                    {
                        updateValue = new ClientUser(_group.Owner.TypedObject as User, this._context);
                    }
                    else
                    {
                        updateValue = new ClientGroup(_group.Owner.TypedObject as Group, this._context);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex);
                }
                this._owner = updateValue;
                return updateValue;
            }
        }

        /// <summary>
        /// Resolves the new owner: a ClientUser through EnsureUser on its login name, and anything
        /// else by matching a site group whose Title equals the given LoginName, ignoring case. No
        /// query is sent here; the change reaches the server on Update. Clearing _owner makes the
        /// next Owner read fetch again.
        /// </summary>
        public void SetOwner(ClientPrincipal loginName)
        {
            if (loginName is ClientUser)
            {
                var user = _context.Site.RootWeb.EnsureUser(loginName.LoginName);
                _group.Owner = user;
            }
            else
            {
                var group = _context.Site.RootWeb.SiteGroups.FirstOrDefault(x=> String.Equals(x.Title, loginName.LoginName, StringComparison.OrdinalIgnoreCase));
                _group.Owner = group;
            }
            this._owner = null;
        }

        /// <summary>
        /// Like the other setting getters below, reading a property that was not fetched throws in
        /// CSOM; the catch loads the edit properties once and reads again, and a second failure
        /// propagates.
        /// </summary>
        public bool OnlyAllowMembersViewMembership
        {
            get
            {
                try
                {
                    return _group.OnlyAllowMembersViewMembership;
                }
                catch
                {
                    initializeClientGroup();
                    return _group.OnlyAllowMembersViewMembership;
                }
            }
            set
            {
                _group.OnlyAllowMembersViewMembership = value;
            }
        }

        public bool AllowMembersEditMembership
        {
            get
            {
                try
                {
                    return _group.AllowMembersEditMembership;
                }
                catch
                {
                    initializeClientGroup();
                    return _group.AllowMembersEditMembership;
                }
            }
            set
            {
                _group.AllowMembersEditMembership = value;
            }
        }

        public bool AllowRequestToJoinLeave
        {
            get
            {
                try
                {
                    return _group.AllowRequestToJoinLeave;
                }
                catch
                {
                    initializeClientGroup();
                    return _group.AllowRequestToJoinLeave;
                }
            }
            set
            {
                _group.AllowRequestToJoinLeave = value;
            }
        }

        public bool AutoAcceptRequestToJoinLeave
        {
            get
            {
                try
                {
                    return _group.AutoAcceptRequestToJoinLeave;
                }
                catch
                {
                    initializeClientGroup();
                    return _group.AutoAcceptRequestToJoinLeave;
                }
            }
            set
            {
                _group.AutoAcceptRequestToJoinLeave = value;
            }
        }

        /// <summary>
        /// The description is stored in the "Notes" field of the site user info list item whose id
        /// equals the group id. It is read only when the current load profile includes
        /// OwnershipData, otherwise "" is returned. A missing value and any load error both give an
        /// empty string, and errors are logged.
        /// </summary>
        public string Description
        {
            get
            {
                if (!SharePointClientProfileScope.LoadProfile.HasFlag(ClientLoadProfileEnum.OwnershipData))
                { return ""; }

                try
                {
                    var gItem = _context.Site.RootWeb.SiteUserInfoList.GetItemById(this._group.Id);
                    _context.Load(gItem, x => x["Notes"]);
                    _context.ExecuteQueryCustomMivaVex();
                    return gItem["Notes"] as string ?? string.Empty;
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex);
                    return string.Empty;
                }
            }
            set
            {
                // The setter only queues the item update; it is sent with the context's next
                // query, for example from Update.
                var gItem = _context.Site.RootWeb.SiteUserInfoList.GetItemById(this._group.Id);
                gItem["Notes"] = value;
                gItem.Update();
            }
        }

        public string RequestToJoinLeaveEmailSetting
        {
            get
            {
                try
                {
                    return _group.RequestToJoinLeaveEmailSetting;
                }
                catch
                {
                    initializeClientGroup();
                    return _group.RequestToJoinLeaveEmailSetting;
                }
            }
            set
            {
                _group.RequestToJoinLeaveEmailSetting = value;
            }
        }

        /// <summary>
        /// Fetches the five membership settings listed in EditIncludeExpressions in one round trip;
        /// the setting getters call it as a fallback.
        /// </summary>
        private void initializeClientGroup()
        {
            _context.Load(_group, EditIncludeExpressions.ToArray());
            _context.ExecuteQueryCustomMivaVex();
        }

        public Group Group
        {
            get
            {
                return this._group;
            }
        }

        public void Update()
        {
            _group.Update();
            _context.ExecuteQueryCustomMivaVex();
        }

        /// <summary>
        /// The basic identity fields. Each of these three properties builds a new array per call,
        /// so callers may change what they get.
        /// </summary>
        public static Expression<Func<Group, Object>>[] IncludeExpression
        {
            get
            {
                List<Expression<Func<Group, Object>>> includes = new List<Expression<Func<Group, Object>>>();
                includes.Add(g => g.Id);
                includes.Add(g => g.Title);
                includes.Add(g => g.LoginName);
                includes.Add(g => g.PrincipalType);
                return includes.ToArray();
            }
        }

        /// <summary>
        /// Identity plus description, membership settings and the owner's Id and LoginName, for
        /// loading a group ready for editing.
        /// </summary>
        public static Expression<Func<Group, Object>>[] FullIncludeExpression
        {
            get
            {
                List<Expression<Func<Group, Object>>> includes = new List<Expression<Func<Group, Object>>>();
                includes.Add(g => g.Id);
                includes.Add(g => g.Title);
                includes.Add(g => g.LoginName);
                includes.Add(g => g.Description);
                includes.Add(g => g.AllowRequestToJoinLeave);
                includes.Add(g => g.AutoAcceptRequestToJoinLeave);
                includes.Add(g => g.AllowMembersEditMembership);
                includes.Add(g => g.OnlyAllowMembersViewMembership);
                includes.Add(g => g.RequestToJoinLeaveEmailSetting);
                includes.Add(g => g.Owner.Id);
                includes.Add(g => g.Owner.LoginName);
                return includes.ToArray();
            }
        }

        public static Expression<Func<Group, Object>>[] EditIncludeExpressions
        {
            get
            {
                List<Expression<Func<Group, Object>>> includes = new List<Expression<Func<Group, Object>>>();
                includes.Add(g => g.AllowRequestToJoinLeave);
                includes.Add(g => g.AutoAcceptRequestToJoinLeave);
                includes.Add(g => g.AllowMembersEditMembership);
                includes.Add(g => g.OnlyAllowMembersViewMembership);
                includes.Add(g => g.RequestToJoinLeaveEmailSetting);
                return includes.ToArray();
            }
        }

        /// <summary>
        /// Returns everything after the first ".Flexible." (any case); for example "A.B.Flexible.C"
        /// gives "C". Throws if the marker is missing.
        /// </summary>
        public static String GetShareIdFromGroupName(String groupName)
        {
            int startindex = groupName.IndexOf(".Flexible." , StringComparison.OrdinalIgnoreCase);
            if (startindex == -1)
            {
                throw new Exception("Associated SharePoint group " + groupName + " has unknown name format. Expecting 'SharingLink.LIST_ITEM_GUID.Flexible.SHARE_ID'.");
            }
            return groupName.Substring(startindex + ".Flexible.".Length);
        }

        /// <summary>
        /// Splits on '.' and needs exactly four parts, returning the second; "A.B.Flexible.C" gives
        /// "B", while a name with any extra dot throws.
        /// </summary>
        public static String GetSharedItemIdFromGroupName(String groupName)
        {
            String[] ids = groupName.Split('.');
            if (ids.Length != 4)
            {
                throw new Exception("Associated SharePoint group " + groupName + " has unknown name format. Expecting 'SharingLink.LIST_ITEM_GUID.Flexible.SHARE_ID'.");
            }
            return ids[1];
        }
    }
}
