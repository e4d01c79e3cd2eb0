/*
 * Gives each repository its own UnitOfWork to queue changes for Commit.
 */
using System;

namespace MivaVex.SPCommon.DataLayer
{
    public abstract class RepositoryBase : IDisposable
    {
        public UnitOfWork UnitOfWork { get; } = new UnitOfWork();

        public void Dispose()
        {
        }
    }
}
