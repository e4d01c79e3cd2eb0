/*
 * Input for online activation: email, key, name and company, all strings.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class OnlineActivationDTO
    {
        public string Email { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
    }
}
