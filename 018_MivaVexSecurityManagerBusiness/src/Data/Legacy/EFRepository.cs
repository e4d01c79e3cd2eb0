/*
 * Generic repository over an Entity Framework DbSet<T> taken from the context of a unit of work.
 * Reads return deferred queries, and Add and Delete only stage changes. Nothing reaches the
 * database until the unit of work calls SaveChanges, so repositories that share one unit of work
 * are saved together.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace MivaVex.SecurityManager.Business.Data.Legacy
{
    public abstract class EFRepository<T> : IRepository<T> where T : class
    {
        protected abstract string EntitySetName { get; }

        public IUnitOfWork UnitOfWork { get; set; }

        /// <summary>
        /// Without an argument, the repository gets its own EFUnitOfWork with a new context.
        /// </summary>
        public EFRepository()
        {
            UnitOfWork = new EFUnitOfWork();
        }

        public EFRepository(IUnitOfWork unitOfWork)
        {
            this.UnitOfWork = unitOfWork;
        }

        /// <summary>
        /// Returns a deferred query. It runs only when enumerated, and only while the unit of
        /// work's context is still undisposed.
        /// </summary>
        public virtual IQueryable<T> All()
        {
            return UnitOfWork.Context.Set<T>();
        }

        public virtual IQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            return UnitOfWork.Context.Set<T>().Where(expression);
        }

        /// <summary>
        /// Staged only; persisted by UnitOfWork.SaveChanges.
        /// </summary>
        public void Add(T entity)
        {
            UnitOfWork.Context.Set<T>().Add(entity);
        }

        public void Delete(T entity)
        {
            UnitOfWork.Context.Set<T>().Remove(entity);
        }
    }
}
