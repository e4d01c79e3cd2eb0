namespace MivaVex.SecurityManager.Base.Audit
{

    /// <summary>
    /// Describes data type of log entry field 
    /// </summary>
    public enum ManagementConfigurationPropTypeEnum
    {
        /// <summary>
        /// Members have no explicit values, so they number from 0 in declaration order.
        /// </summary>
        Text,
        Number,
        Boolean,
        DateTime
    }
}
