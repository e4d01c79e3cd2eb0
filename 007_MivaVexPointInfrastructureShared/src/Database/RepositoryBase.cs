/*
 * Base for aggregate-root repositories. It loads EF entities, turns them into domain aggregates
 * through a mapper built lazily, and records the aggregates in the unit of work's tracker so that
 * Commit can dispatch their events and raise their versions. Every constructor registers the
 * aggregate-to-EF type pair that Commit needs. Only the constructor that takes a generator cache
 * enables generateNextId.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Infrastructure.Shared.Domain;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
	public abstract class RepositoryBase<TDomainEntity, TEfEntity>
		where TEfEntity : class, new()
		where TDomainEntity : Entity, IAggregateRoot
	{
		//don't change these values after you set them the first time, as this would potentially change the generated ids
		protected abstract string identitySequenceName { get; }
		protected abstract int identityBucketSize { get; }
		protected readonly UnitOfWork _unitOfWork;

		private readonly IEntityIdentityGenerator _entityIdentityGenerator;
		private EfDomainEntityMapper<TDomainEntity, TEfEntity> _mapper;

		/// <summary>
		/// initMapper runs on first use and its result is reused after that.
		/// </summary>
		protected EfDomainEntityMapper<TDomainEntity, TEfEntity> mapper => _mapper ?? (_mapper = initMapper());

		protected abstract EfDomainEntityMapper<TDomainEntity, TEfEntity> initMapper();

		protected RepositoryBase(UnitOfWork unitOfWork)
		{
			_unitOfWork = unitOfWork;
			// Without this registration, Commit throws "Aggregate not mapped" for this aggregate
			// type.
			_unitOfWork.EnsureMapping<TDomainEntity, TEfEntity>();
		}

		protected RepositoryBase(UnitOfWork unitOfWork, IEntityIdentityGeneratorCache entityIdentityGeneratorCache)
			: this(unitOfWork)
		{
			// The abstract properties are read here, before the derived constructor body runs, so
			// they can't rely on state that body sets.
			_entityIdentityGenerator =
				entityIdentityGeneratorCache.GetGenerator(identitySequenceName, identityBucketSize);
		}

		protected int generateNextId()
		{
			if (_entityIdentityGenerator == null)
			{
				throw new InvalidOperationException(
					$"Cannot get identity, no generator created. Please use the other constructor to support identity generation and override the " +
					$"{identitySequenceName} and {identityBucketSize} properties. ");
			}

			return _entityIdentityGenerator.GetIdentity(_unitOfWork.DbContext);
		}

		protected async Task<TDomainEntity> getById(TypedIdValueBase id, Expression<Func<TEfEntity, bool>> findPredicate,
			params string[] include)
		{
			// An aggregate already loaded in this unit of work is returned as it is. This keeps
			// one instance per id and skips the query.
			var trackedItem = _unitOfWork.Tracker.GetTracked<TDomainEntity>(id);

			if (trackedItem != null)
				return trackedItem;

			TEfEntity efEntity;

			if (include == null || include.Length == 0)
			{
				efEntity = await _unitOfWork.DbContext.Set<TEfEntity>().FirstOrDefaultAsync(findPredicate);
			}
			else
			{
				IQueryable<TEfEntity> set = _unitOfWork.DbContext.Set<TEfEntity>();

				foreach (var includeProperty in include)
				{
					// Each include path is chained onto the query before the single fetch.
					set = set.Include(includeProperty);
				}

				efEntity = await set.FirstOrDefaultAsync(findPredicate);
			}

			if (efEntity == null)
			{
				return null;
			}

			var entity = mapper.MapToDomainEntity(efEntity);
			// Tracking the aggregate lets later lookups by the same id return this instance.
			_unitOfWork.Tracker.Track(entity);
			return entity;
		}

		public void Add(TDomainEntity entity)
		{
			// Marks the aggregate as changed, so Commit raises its version and handles its events.
			_unitOfWork.Tracker.TrackChange(entity);
			var dbSet = _unitOfWork.DbContext.Set<TEfEntity>();
			// The DTO is created and added to the set before mapping. This puts it in the Added
			// state, which handleVersion relies on to set version 1.
			var entityEf = dbSet.Create();
			dbSet.Add(entityEf);
			mapper.MapToEfDto(entity, entityEf);
		}

		public void Update(TDomainEntity entity)
		{
			_unitOfWork.Tracker.TrackChange(entity);
			// Find checks the entities the context already tracks before it queries the database.
			TEfEntity entityEf = _unitOfWork.DbContext.Set<TEfEntity>().Find(entity.Id.Value);
			mapper.MapToEfDto(entity, entityEf);
		}

		protected async Task remove(Expression<Func<TEfEntity, bool>> findPredicate, params string[] include)
		{
			var set = _unitOfWork.DbContext.Set<TEfEntity>();

			var entityEf = await set.FirstOrDefaultAsync(findPredicate);

			if (include != null && include.Length > 0)
			{
				foreach (var includeProperty in include)
				{
					await set.Include(includeProperty).LoadAsync();
				}
			}

			if (entityEf == null)
				return;

			var entity = mapper.MapToDomainEntity(entityEf);
			// Unlike Add and Update, removal commits at once.
			_unitOfWork.Tracker.TrackRemoval(entity);

			set.Remove(entityEf);
			await _unitOfWork.Commit();
		}
	}
}
