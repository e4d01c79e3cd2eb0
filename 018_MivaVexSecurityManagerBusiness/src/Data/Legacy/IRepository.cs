/*
 * A generic entity store: queries return IQueryable<T>, and Add and Delete stage changes for the
 * shared unit of work to commit.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace MivaVex.SecurityManager.Business.Data.Legacy
{
    public interface IRepository<T> where T : class
    {
        IUnitOfWork UnitOfWork { get; set; }

        IQueryable<T> All();

        IQueryable<T> Where(Expression<Func<T, bool>> expression);

        void Add(T entity);

        void Delete(T entity);
    }
}
