/*
 * Plain data holder of three string properties, with no JSON attributes or validation.
 */
namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// Service Principal
    /// </summary>
    public class ServicePrincipal
    {


        public string Id { get; set; }

        public string AppId { get; set; }

        public string DisplayName { get; set; }



    }
}
