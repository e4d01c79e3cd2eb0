using System;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Data.Legacy
{
    /// <summary>
    /// One database context that repositories share; SaveChanges commits what they staged.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        SSMEntities Context { get; set; }

        void SaveChanges();
    }
}
