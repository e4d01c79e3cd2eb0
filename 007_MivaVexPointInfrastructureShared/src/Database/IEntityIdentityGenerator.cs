/*
 * Contract for getting the next integer id through a database context.
 */
namespace MivaVex.Point.Infrastructure.Shared.Database
{
	public interface IEntityIdentityGenerator
	{
		int GetIdentity(PointDbContext dbContext);
	}
}
