/*
 * Marks a model, exported to TypeScript, that carries a settable list of action strings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;

namespace MivaVex.SecurityManager.Base.BaseModels
{
    [TypeScript]
    public interface IActions
    {
        List<string> Actions { get; set; }
    }
}
