using MivaVex.SPCommon.License;

namespace MivaVex.SPDocKit.Business.Activation
{
    /// <summary>
    /// The application's view of the licence check L.
    /// </summary>
    public static class License
    {
        /// <summary>
        /// True while the licence passes: a licence or a trial licence that has not expired.
        /// </summary>
        public static bool Valid()
        {
            LSE status = L.Stat();
            return status == LSE.Valid || status == LSE.InTrial;
        }

        public static bool IsConsultant
        {
            get { return L.Cons; }
        }

        public static void Reset()
        {
            L.Reset();
        }
    }
}
