/*
 * Carries one DatabaseStateEnum as event arguments; the state is set at construction and cannot
 * change.
 */
using System;
using MivaVex.SecurityManager.Business.Enums;

namespace MivaVex.SecurityManager.Business.Database
{
    public class DatabaseStateChangedArgs : EventArgs
    {
        public DatabaseStateEnum State { get; }

        public DatabaseStateChangedArgs(DatabaseStateEnum state)
        {
            State = state;
        }
    }
}
