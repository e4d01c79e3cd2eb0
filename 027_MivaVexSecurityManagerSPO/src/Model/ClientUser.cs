using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.Utilities;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MivaVex.SecurityManager.SPO.Model
{
    public partial class ClientUser : ClientPrincipal
    {
        private readonly User _user;
        protected readonly ClientContext _clientContext;

        //cache property
        private List<ClientGroup> _groups;

        /// <summary>
        /// Constructor which emptyclient user from Sharepoint Client User
        /// </summary>
        public ClientUser(ClientContext clientContext)
        {
            this._clientContext = clientContext;
        }

        /// <summary>
        /// Constructor which get client user from Sharepoint Client User
        /// </summary>
        public ClientUser(User user, ClientContext clientContext)
        {
            _user = user;
            this._clientContext = clientContext;
        }

        /// <summary>
        /// Property defines the type of the principal.
        /// </summary>
        public virtual PrincipalTypeEnum Type
        {
            get
            {
                if (_user.PrincipalType == PrincipalType.SecurityGroup)
                {
                    // Only security-group principals whose login carries the federated directory
                    // claim prefix count as Microsoft groups. Every other security group is
                    // reported as a security group.
                    if (_user.LoginName.StartsWith("c:0o.c|federateddirectoryclaimprovider|"))
                    {
                        return PrincipalTypeEnum.MicrosoftGroup;
                    }
                    return PrincipalTypeEnum.SecurityGroup;
                }
                return PrincipalTypeEnum.User;
            }
        }

        /// <summary>
        /// Property defines if user is SharePoint site collection administrator.
        /// </summary>
        public virtual bool IsSiteAdmin
        {
            get
            {
                return this._user.IsSiteAdmin;
            }
            set
            {
                this._user.IsSiteAdmin = value;
            }
        }

        /// <summary>
        /// Method which update user in SharePoint.
        /// </summary>
        public virtual void Update()
        {
            // Changes made through Name and IsSiteAdmin stay local until this call. It queues the
            // update and sends it to the server at once.
            _user.Update();
            _clientContext.ExecuteQueryCustomMivaVex(5);
        }

        /// <summary>
        /// Property defines user object ID in Azure AD.
        /// </summary>
        public virtual Guid? AADObjectID
        {
            get
            {
                // This returns a value only when AadObjectId was loaded, as
                // GetIncludeExpressionWithAad does. Unlike LoginName and Email, it is never
                // fetched on demand.
                if (_user.IsPropertyAvailable("AadObjectId"))
                {
                    // Only users yield an ID; groups get null even when the server sends one.
                    if (this.Type == PrincipalTypeEnum.User)
                    {
                        if (!String.IsNullOrEmpty(_user.AadObjectId?.NameId))
                        {
                            Guid result;
                            // A missing, empty or non-GUID NameId gives null rather than an
                            // exception.
                            if (Guid.TryParse(_user.AadObjectId?.NameId, out result))
                            {
                                return result;
                            }
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Property defines user login name in SharePoint.
        /// </summary>
        public override string LoginName
        {
            get
            {
                // If the field was not loaded with the user, reading it costs one extra round trip
                // to the server. Loading users with GetIncludeExpression avoids this.
                if (!_user.IsPropertyAvailable("LoginName"))
                {
                    _clientContext.Load(_user, u => u.LoginName);
                    _clientContext.ExecuteQueryCustomMivaVex(5);
                }

                return _user.LoginName;
            }
        }

        public static bool IsClassicExtranetUser(string loginName)
        {
            return loginName.IndexOf("#ext#", StringComparison.OrdinalIgnoreCase) != -1;
        }

        public static bool IsUserExternal(string loginName)
        {
            // Null or empty login names count as internal.
            if (string.IsNullOrEmpty(loginName))
            {
                return false;
            }
            else if (IsClassicExtranetUser(loginName))
            {
                return true;
            }
            else if (loginName.IndexOf("urn%3aspo%3aguest#", StringComparison.OrdinalIgnoreCase) != -1
                || loginName.IndexOf("urn:spo:guest#", StringComparison.OrdinalIgnoreCase) != -1)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Property defines if user is external.
        /// </summary>
        public virtual bool IsExternalUser
        {
            get
            {
                if (_user == null)
                {
                    return false;
                }

                // The two guest flags are checked before the login name. CSOM throws on reading
                // them if they were not loaded, so users must come from a query that includes
                // them, as both include lists do.
                if (_user.IsShareByEmailGuestUser)
                {
                    return true;
                }

                if (_user.IsEmailAuthenticationGuestUser)
                {
                    return true;
                }
                // This reads the raw LoginName, not the lazy property, so LoginName must already
                // be loaded here as well.
                return IsUserExternal(_user.LoginName);
            }
        }

        /// <summary>
        /// Property defines display name in SharePoint.
        /// </summary>
        public override string Name
        {
            get
            {
                // The SharePoint display name is stored in Title.
                return this._user.Title;
            }
            set
            {
                this._user.Title = value;
            }
        }
        /// <summary>
        /// Property defines user e-mail.
        /// </summary>
        public override string Email
        {
            get
            {
                // As with LoginName, the e-mail is fetched from the server only on first access
                // when it was not included in the load.
                if (!_user.IsPropertyAvailable("Email"))
                {
                    _clientContext.Load(_user, u => u.Email);
                    _clientContext.ExecuteQueryCustomMivaVex(5);
                }

                return _user.Email;
            }
        }

        /// <summary>
        /// Property defines user ID in SharePoint.
        /// </summary>
        public override int ID
        {
            get
            {
                return _user.Id;
            }
        }

        /// <summary>
        /// Property get user object from Share Point Client object
        /// </summary>
        public virtual User User
        {
            get
            {
                return _user;
            }
        }

        /// <summary>
        /// Method return list of expression included in query to load user.
        /// </summary>
        public static Expression<Func<User, object>>[] GetIncludeExpression()
        {
            // These are the fields the properties read without loading them themselves:
            // PrincipalType for Type, and the guest flags and LoginName for IsExternalUser.
            // Loading them up front keeps these properties from failing or making extra round
            // trips.
            var includesExpression = new List<Expression<Func<User, object>>>();
            includesExpression.Add(u => u.Id);
            includesExpression.Add(u => u.LoginName);
            includesExpression.Add(u => u.Title);
            includesExpression.Add(u => u.PrincipalType);
            includesExpression.Add(u => u.Email);
            includesExpression.Add(u => u.IsShareByEmailGuestUser);
            includesExpression.Add(u => u.IsEmailAuthenticationGuestUser);
            includesExpression.Add(u => u.IsSiteAdmin);
            return includesExpression.ToArray();
        }

        /// <summary>
        /// Method return list of expression included in query to load user.
        /// </summary>
        internal static Expression<Func<User, object>>[] GetIncludeExpressionWithAad()
        {
            // This matches GetIncludeExpression plus AadObjectId, which AADObjectID needs. It is
            // kept separate so AadObjectId is requested only when it is wanted.
            var includesExpression = new List<Expression<Func<User, object>>>();
            includesExpression.Add(u => u.Id);
            includesExpression.Add(u => u.LoginName);
            includesExpression.Add(u => u.Title);
            includesExpression.Add(u => u.PrincipalType);
            includesExpression.Add(u => u.Email);
            includesExpression.Add(u => u.IsShareByEmailGuestUser);
            includesExpression.Add(u => u.IsEmailAuthenticationGuestUser);
            includesExpression.Add(u => u.IsSiteAdmin);
            includesExpression.Add(u => u.AadObjectId);
            return includesExpression.ToArray();
        }
    }
}
