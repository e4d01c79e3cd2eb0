/*
 * Provides the base for mappers that copy a domain entity onto an Entity Framework DTO and back,
 * and keeps child collections in step. For entity children, each domain child is paired with the
 * first existing DTO that dtoMatcher accepts, or with a new DTO created from the context's set.
 * The child is then mapped, and DTOs left without a domain child are taken out of the collection.
 * For value-object children, each DTO is turned back into a value object and compared by equality,
 * so only additions and removals happen. Unless children are marked independent, removed DTOs are
 * also deleted from the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Infrastructure.Shared.Domain;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
	public abstract class EfDomainEntityMapper<TDomainEntity, TEfDto>
	{
		public delegate void ChildMappingAction<in TChildDomainEntity, in TChildEfDto>(TChildDomainEntity domainEntity,
			TChildEfDto efDto);

		public delegate void ChildPostMappingAction<in TChildDomainEntity, in TChildEfDto>(
			TChildDomainEntity domainEntity,
			TChildEfDto efDto);

		/// <summary>
		/// Gives access to the DbContext, which is needed to create new child DTOs and to delete
		/// DTOs that have become orphans.
		/// </summary>
		protected readonly UnitOfWork _unitOfWork;

		public abstract void MapToEfDto(TDomainEntity domainEntity, TEfDto dto);
		public abstract TDomainEntity MapToDomainEntity(TEfDto dto);

		protected EfDomainEntityMapper(UnitOfWork unitOfWork)
		{
			_unitOfWork = unitOfWork;
		}

		protected void mapDomainEntitiesCollectionToEfDtos<TChildDomainEntity, TChildEfDto>(
			IEnumerable<TChildDomainEntity> domainEntities,
			ICollection<TChildEfDto> efDtos,
			EfDomainEntityMapper<TChildDomainEntity, TChildEfDto> mapper,
			Func<TChildDomainEntity, TChildEfDto, bool> dtoMatcher,
			bool areChildrenIndependant = false,
			ChildPostMappingAction<TChildDomainEntity, TChildEfDto> postMapAction = null)
			where TChildDomainEntity : class where TChildEfDto : class
		{
			// Passes the child mapper's MapToEfDto as the mapping action, so both overloads follow
			// the same steps.
			mapDomainEntitiesCollectionToEfDtos(domainEntities, efDtos, mapper.MapToEfDto, dtoMatcher,
				areChildrenIndependant, postMapAction);
		}
		
		protected void mapDomainEntitiesCollectionToEfDtos<TChildDomainEntity, TChildEfDto>(
			IEnumerable<TChildDomainEntity> domainEntities,
			ICollection<TChildEfDto> efDtos,
			ChildMappingAction<TChildDomainEntity, TChildEfDto> map,
			Func<TChildDomainEntity, TChildEfDto, bool> dtoMatcher,
			bool areChildrenIndependant = false,
			ChildPostMappingAction<TChildDomainEntity, TChildEfDto> postMapAction = null)
			where TChildDomainEntity : class where TChildEfDto : class
		{
			// Each domain child is paired with the first DTO that dtoMatcher accepts, or with null
			// if none matches. ToList fixes all the pairs before efDtos is changed below.
			var zippedDomainEntitiesAndEmptyDtos = domainEntities.Select(x => new
			{
				Entity = x,
				Dto = efDtos.FirstOrDefault(dto => dtoMatcher(x, dto))
			}).ToList();
			
			var dtoSet = new HashSet<TChildEfDto>();
			foreach (var item in zippedDomainEntitiesAndEmptyDtos)
			{
				// A domain child with no matching DTO gets a fresh instance from the context's
				// set. It joins the graph through efDtos.Add below.
				var dto = item.Dto ?? _unitOfWork.DbContext.Set<TChildEfDto>().Create();
				
				map.Invoke(item.Entity, dto);
				
				postMapAction?.Invoke(item.Entity, dto);

				// A DTO that was matched is already in the collection, so only new ones are added.
				if (!efDtos.Contains(dto))
				{
					efDtos.Add(dto);
				}
				dtoSet.Add(dto);
			}

			// DTOs not recorded in dtoSet no longer back any domain child. The ToList snapshot is
			// needed because efDtos is changed inside the loop.
			foreach (var leftoverDto in efDtos.Except(dtoSet).ToList())
			{
				efDtos.Remove(leftoverDto);
			    // Independent children are only detached from the parent's collection, and their
			    // rows are not deleted.
			    if (areChildrenIndependant)
			    {
			        continue;
			    }
				_unitOfWork.DbContext.Set<TChildEfDto>().Remove(leftoverDto);
			}
		}
		
		protected void mapValueObjectCollectionToEfEntities<TChildValueObject, TChildEfDto>(
			IReadOnlyCollection<TChildValueObject> valueObjects,
			ICollection<TChildEfDto> efDtos, 
			Func<TChildValueObject, TChildEfDto> mapToDto,
			Func<TChildEfDto, TChildValueObject> mapToValueObject,
            bool areChildrenIndependant = false)
			where TChildValueObject : class
			where TChildEfDto : class
		{
			// DTOs are keyed by the value object they map to, so the value object's Equals and
			// GetHashCode decide matches. Two DTOs that map to equal value objects make
			// ToDictionary throw.
			var zippedDtosAndValueObjects = efDtos.Select(x =>
				new
				{
				    Dto = x,
					ValueObject = mapToValueObject(x)
				}).ToDictionary(x => x.ValueObject, x => x);

			foreach (var valueObject in valueObjects)
			{
				// A value object already stored is left alone. Value objects are never updated in
				// place, only added or removed.
				if (zippedDtosAndValueObjects.ContainsKey(valueObject))
				{
					continue;
				}
				efDtos.Add(mapToDto(valueObject));
			}

			// Example: stored {A, B} and incoming {B, C}. C was added above, and here A's DTO is
			// removed.
			foreach (var leftoverValueObject in zippedDtosAndValueObjects.Keys.Except(valueObjects).ToList())
			{
				var leftoverDto = zippedDtosAndValueObjects[leftoverValueObject].Dto;
				efDtos.Remove(leftoverDto);
                if (areChildrenIndependant)
                {
                    continue;
                }
				_unitOfWork.DbContext.Set<TChildEfDto>().Remove(leftoverDto);
			}

		}
	}
}
