/*
 * Wraps one SSMEntities context that repositories can share. SaveChanges commits everything they
 * staged at once, and Dispose releases the context.
 */
using System;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Data.Legacy
{
    public class EFUnitOfWork : IUnitOfWork, IDisposable
    {
        private static string _connectionString;
        public SSMEntities Context { get; set; }

        public EFUnitOfWork()
        {
            Context = new SSMEntities();
        }

        public void SaveChanges()
        {
            Context.SaveChanges();
        }
         
        public void Dispose()
        {
            // The null check tolerates a Context property that was set to null.
            Context?.Dispose();
        }
    }
}
