// Stand-in for IronPdf's License class (the README names it): holds the key that is set.
namespace IronPdf
{
    public static class License
    {
        public static string LicenseKey { get; set; }
    }
}
