/*
 * Contract for getting a shared id generator by sequence name and block size.
 */
namespace MivaVex.Point.Infrastructure.Shared.Database
{
	public interface IEntityIdentityGeneratorCache
	{
		IEntityIdentityGenerator GetGenerator(string sequenceName, int idBucketSize);
	}
}
