// Stand-in for IronPdf's HtmlStamp (the README names it).
namespace IronPdf
{
    public class HtmlStamp
    {
        public string Html { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Rotation { get; set; }
    }
}
