// Stand-in for IronPdf's HtmlHeaderFooter (the README names it).
namespace IronPdf
{
    public class HtmlHeaderFooter
    {
        public int Height { get; set; }
        public string FontFamily { get; set; }
        public bool DrawDividerLine { get; set; }
        public string HtmlFragment { get; set; }
    }
}
