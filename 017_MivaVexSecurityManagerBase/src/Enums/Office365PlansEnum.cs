using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Values step by 100 with OfficeBusiness at 250, so a plan may be placed between existing ones
    /// without renumbering.
    /// </summary>
    public enum Office365PlansEnum
    {
        SmallBusiness = 100,
        MidsizeBusiness = 200,
        OfficeBusiness = 250,
        Business_Premium = 275,
        Enterprise = 300,
        EnterpriseAdvanced = 400,

        // Names other parts use for the members above: each stands for the same value.
        Small_Business = SmallBusiness,
        Midsize_Business = MidsizeBusiness,
        Business = OfficeBusiness
    }


    
   
}
