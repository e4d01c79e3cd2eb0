namespace MivaVex.SecurityManager.Base.Audit
{
    /// <summary>
    /// Describes if value need to be indexed when processing log entry data 
    /// </summary>
    public enum ManagementConfigurationPropIndexEnum
    {
        /// <summary>
        /// Members have no explicit values, so they number from 0 in declaration order.
        /// </summary>
        Disabled,
        Keyword,
        Standard,
        Special,

        // Names other parts use for the members above: each stands for the same value.
        NotIndex = Disabled
    }
}
