/*
 * Holds one SharePoint object's identity, parent links, audit fields and anonymous sharing links,
 * and caps its name at 255 characters as it is assigned.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class SharePointObjectEntry
    {
     
        private const Int32 INT_MaxCharsInName = 255;
        private String _name;

        /// <summary>
        /// Null or names of up to 255 characters come back unchanged; a longer one keeps its first
        /// 252 characters plus "...", so a 300-character name becomes exactly 255.
        /// </summary>
        public static String TrimName(String name)
        {
                    if (name != null && name.Length > INT_MaxCharsInName)
                    {
                        return name.Substring(0, INT_MaxCharsInName - 3) + "...";
                    }
                    return name;
        }


        public String Name
        {
            get
            {
                return _name;
            }
            // Trimming here, not in the getter, means the stored name never exceeds 255
            // characters, whichever caller assigns it.
            set
            {
                _name = TrimName(value);
            }
        }      
        public Int32 SPObjectTypeID { get; set; }
        public Guid SPGuid { get; set; }
        public Int32 ParentID { get; set; }
        public Int32 ParentScopeID { get; set; }
        public Boolean IsRootWeb { get; set; }
        public Boolean HasUniqueRoleAssignments { get; set; }
        
        /// <summary>
        /// Server relative URL path. It is NULL for shared links.
        /// </summary>
        public String Url { get; set; }
        public Int32? ContentTypeID { get; set; }
        public DateTime? LastUpdated { get; set; }
        public DateTime? CreatedOn { get; set; }
        public Int32? CreatedBy { get; set; }
        public Int32? ModifiedBy { get; set; }
        public Int32? SharePointContentTypeID { get; set; }               

        public Int32? ExternalSharingCapability { get; set; }

        /// <summary>
        /// Each anonymous link, view or edit, is paired with its own nullable creation and expiry
        /// time below.
        /// </summary>
        public String AnonymousViewLink { get; set; }

        public DateTime? AnonymousViewLinkCreatedOn { get; set; }

        public DateTime? AnonymousViewLinkExpiresOn { get; set; }

        public String AnonymousEditLink { get; set; }

        public DateTime? AnonymousEditLinkCreatedOn { get; set; }

        public DateTime? AnonymousEditLinkExpiresOn { get; set; }
        
    }
}
