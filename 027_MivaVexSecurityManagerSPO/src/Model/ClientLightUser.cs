using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// Implements a <see cref="ClientUser"/> object by reading the specified user (<see cref="IDeserializedSiteUser"/>) directly.
    /// </summary>
    internal class ClientLightUser : ClientUser
    {
        private readonly IDeserializedSiteUser _user;

        public ClientLightUser(IDeserializedSiteUser user, ClientContext context)
            : base(context)
        {
            _user = user;
        }

        public override PrincipalTypeEnum Type
        {
            get
            {
                // Principal type 4 marks a group; the claims prefix checked next separates
                // Microsoft 365 groups from security groups.
                if (_user.PrincipalType == 4)
                {
                    if (_user.LoginName.StartsWith("c:0o.c|federateddirectoryclaimprovider|"))
                        return PrincipalTypeEnum.Microsoft365Group;

                    return PrincipalTypeEnum.AzureSecurityGroup;
                }

                return PrincipalTypeEnum.SharePointUser;
            }
        }
        
        /// <summary>
        /// Gets a value that specifies whether the user is a site collection administrator.
        /// </summary>
        public override bool IsSiteAdmin
        {
            get
            {
                return _user.IsSiteAdmin;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Commits all changes made to the user.
        /// </summary>
        public override void Update()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns an enumerable of <see cref="ClientGroup"/> objects of which this user is a member.
        /// </summary>
        public override IEnumerable<ClientGroup> Groups
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Gets the Azure Active Directory Object ID if it exists
        /// </summary>
        public override Guid? AADObjectID
        {
            get 
            {
                // Type only ever returns SharePointUser, Microsoft365Group or AzureSecurityGroup;
                // SharePointUser has the value of User, so this check passes for users.
                if (Type == PrincipalTypeEnum.User)
                {
                    if (!String.IsNullOrEmpty(_user.AadObjectId?.NameId))
                    {
                        // An object ID that is not a valid GUID yields null instead of throwing.
                        if (Guid.TryParse(_user.AadObjectId?.NameId, out Guid result))
                        {
                            return result;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Account name
        /// </summary>
        public override string LoginName {
            get
            {
                return _user.LoginName;
            }
        }

        /// <summary>
        /// Indicates whether user is from any other domain than the main one.
        /// </summary>
        public override bool IsExternalUser
        {
            get 
            {
                if (_user == null)
                    return false;

                // Either guest flag marks the user as external before the login name is checked.
                if (_user.IsShareByEmailGuestUser)
                    return true;
                if (_user.IsEmailAuthenticationGuestUser)
                    return true;

                return ClientUser.IsUserExternal(_user.LoginName);
            }
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        public override string Name
        {
            get { return _user.Title; }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The email of the user
        /// </summary>
        public override string Email
        {
            get { return _user.Email; }
        }

        /// <summary>
        /// Gets the ID of the user.
        /// </summary>
        public override int ID
        {
            get { return _user.Id; }
        }
        
        public override Microsoft.SharePoint.Client.User User
        {
            get
            {
                throw new NotImplementedException();
            }
        }
    }    
}
