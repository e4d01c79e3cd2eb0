/*
 * Seven protocol choices numbered 0 to 6; they are not bits, so one value holds a single choice,
 * and Default is 0.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// Transport layer security protocols.
    /// </summary>
    public enum TransportLayerSecurityProtocolSelectionEnum
    {
        Default = 0,
        Any = 1,
        SSL = 2,
        TLS = 3,
        TLS1 = 4,
        TLS1_1 = 5,
        TLS1_2 = 6
    }
}
