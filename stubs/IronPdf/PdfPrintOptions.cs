// Stand-in for IronPdf's PdfPrintOptions (the README names it).
namespace IronPdf
{
    public class PdfPrintOptions
    {
        public enum PdfPaperOrientation
        {
            Portrait,
            Landscape
        }

        public int FirstPageNumber { get; set; } = 1;
        public HtmlHeaderFooter Footer { get; set; }
        public PdfPaperOrientation PaperOrientation { get; set; }
    }
}
