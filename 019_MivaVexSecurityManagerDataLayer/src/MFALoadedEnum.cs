/*
 * Three states stored as a short, with fixed values 0, 1 and 2.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public enum MFALoadedEnum : short
    {
        NotLoaded = 0,
        Loaded = 1,
        Error = 2
    }
}
