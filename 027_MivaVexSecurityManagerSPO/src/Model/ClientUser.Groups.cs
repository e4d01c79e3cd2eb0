using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.SPO.Model
{
    public partial class ClientUser
    {
        /// <summary>
        /// The SharePoint groups the user is a member of, loaded once and then kept.
        /// </summary>
        public virtual IEnumerable<ClientGroup> Groups
        {
            get
            {
                if (_groups == null)
                {
                    _clientContext.Load(_user.Groups);
                    _clientContext.ExecuteQueryCustomMivaVex();
                    _groups = _user.Groups.Select(group => new ClientGroup(group, _clientContext)).ToList();
                }

                return _groups;
            }
        }
    }
}
