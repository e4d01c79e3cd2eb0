/*
 * Names the help links LinkOpener.GetLink can build an address for.
 */
namespace MivaVex.SPDocKit.Business.Utilities.Links
{
    public enum LinksEnum
    {
        GeneralServiceSetup
    }
}
