namespace MivaVex.SecurityManager.Base.Policies.Configurations
{
    /// <summary>
    /// The part of a stored policy's JSON options that every policy type shares: the ids of the
    /// sites the policy is applied to.
    /// </summary>
    public class BasePolicyInfoModel
    {
        public int[] AppliedSiteIds { get; set; }
    }
}
