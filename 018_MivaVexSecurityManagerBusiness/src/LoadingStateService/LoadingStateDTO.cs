/*
 * Declares an internal class with no members.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.LoadingStateService
{
    class LoadingStateDTO
    {
    }
}
