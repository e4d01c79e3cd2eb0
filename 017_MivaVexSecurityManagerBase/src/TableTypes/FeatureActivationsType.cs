/*
 * Internal row pairing a feature id with an active flag.
 */
namespace MivaVex.SecurityManager.Base.TableTypes
{
    internal class FeatureActivationsType
    {
        public int FeatureID { get; set; }

        public bool Active { get; set; }
    }
}
