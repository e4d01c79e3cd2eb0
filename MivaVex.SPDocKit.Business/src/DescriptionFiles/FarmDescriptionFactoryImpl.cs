/*
 * A concrete FarmDescriptionFactory that adds nothing to its base, so an instance can be passed to
 * RegisterInstance.
 */
using MivaVex.SPCommon.DescriptionFiles;

namespace MivaVex.SPDocKit.Business.DescriptionFiles
{
    public class FarmDescriptionFactoryImpl : FarmDescriptionFactory
    {
    }
}
