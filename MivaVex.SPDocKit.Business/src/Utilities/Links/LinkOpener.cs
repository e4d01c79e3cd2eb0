/*
 * Maps a LinksEnum value to a help address under AppProperties.WebBaseURL through one shared
 * instance.
 */
namespace MivaVex.SPDocKit.Business.Utilities.Links
{
    /// <summary>
    /// The addresses of the product's help pages, below AppProperties.WebBaseURL.
    /// </summary>
    public class LinkOpener
    {
        private static readonly LinkOpener _default = new LinkOpener();

        public static LinkOpener Default
        {
            get { return _default; }
        }

        public string GetLink(LinksEnum link)
        {
            switch (link)
            {
                case LinksEnum.GeneralServiceSetup:
                    return AppProperties.WebBaseURL + "/help/service-setup";
                // Any value without its own case, including undefined numbers cast to LinksEnum,
                // gets the bare base URL.
                default:
                    return AppProperties.WebBaseURL;
            }
        }
    }
}
