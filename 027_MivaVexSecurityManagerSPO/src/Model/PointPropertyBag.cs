/*
 * Supplies fixed key names for storing, in a property bag, lifecycle management's last action, who
 * performed it, when, the keep-until value and group privacy.
 */
namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// Class that holds constants for property bag keys.
    /// </summary>
    public class PointPropertyBag
    {
        /// <summary>
        /// Static readonly rather than const, so these keys can't serve as attribute arguments or
        /// switch case labels.
        /// </summary>
        public static readonly string Lifecycle_Management_Last_Action_Property_Key = "MivaVex_Point_Lifecycle_Management_Last_Action";
        public static readonly string Lifecycle_Management_Last_Action_Performed_By_Property_Key = "MivaVex_Point_Lifecycle_Management_Last_Action_Performed_By";
        public static readonly string Lifecycle_Management_Last_Action_Performed_On_Key = "MivaVex_Point_Lifecycle_Management_Last_Action_Performed_On";
        public static readonly string Lifecycle_Management_Keep_Until_Property_Key = "MivaVex_Point_Lifecycle_Management_Keep_Until";
        public static readonly string Lifecycle_Management_Group_Privacy_Key = "MivaVex_Point_Lifecycle_Management_Group_Privacy";
    }
}
