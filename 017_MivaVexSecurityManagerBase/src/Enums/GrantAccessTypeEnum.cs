/*
 * Two ways to grant users access, each with display text; SpGroup is 0, so it is the default
 * value.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum GrantAccessTypeEnum { 
        [Description("Add users to a SharePoint group (recommended)")] SpGroup = 0, 
        [Description("Grant users permissions directly")] Directly = 1 
    
    }

  

}
