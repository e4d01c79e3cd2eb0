/*
 * Tenant repository built on EFRepository. It adds lookup by ID, an Insert that builds a Tenant
 * from separate values, and delete by ID. All changes are only staged in the unit of work's
 * context, and the caller must call SaveChanges on that unit of work to write them. Dispose
 * disposes the shared context itself.
 */
using System;
using System.Linq;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Data.Legacy
{
    [Obsolete("Treba koristit novi TenantRepository u Repository projektu")]
    public class TenantRepository : EFRepository<Tenant>, IDisposable
    {
        public TenantRepository()
        {
            
        }

        public TenantRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        protected override string EntitySetName => "SSMEntitiesModel.Tenants";

        /// <summary>
        /// Returns null when no tenant has this ID.
        /// </summary>
        public Tenant GetTenantByID(int iD)
        {
            return Where(x => x.ID == iD).FirstOrDefault();
        }

        /// <summary>
        /// Builds the entity from the arguments and stages it with Add. ID is not set here and
        /// nothing is saved until the unit of work's SaveChanges runs.
        /// </summary>
        public void Insert(Guid TenantGuid, string Name, int TenantType, bool MarkedForDeletion, int SPVersion, System.DateTime UsersLastRefresh, int UsersRefreshSyncStatus, System.DateTime AutodiscoverLastRefresh, int AutodiscoverSyncStatus)
        {
            Tenant newEntity = new Tenant();

            newEntity.TenantGuid = TenantGuid;
            newEntity.Name = Name;
            newEntity.TenantType = TenantType;
            newEntity.MarkedForDeletion = MarkedForDeletion;
            newEntity.SPVersion = SPVersion;
            newEntity.UsersLastRefresh = UsersLastRefresh;
            newEntity.UsersRefreshSyncStatus = UsersRefreshSyncStatus;
            newEntity.AutodiscoverLastRefresh = AutodiscoverLastRefresh;
            newEntity.AutodiscoverSyncStatus = AutodiscoverSyncStatus;
            this.Add(newEntity);
        }

        /// <summary>
        /// Loads the matching tenant into the context first, because Remove works on tracked
        /// entities, and then stages its removal for the next SaveChanges.
        /// </summary>
        public void Delete(int ID)
        {
            Tenant entityToDelete = this.All().Where(x => x.ID == ID).FirstOrDefault();
            base.Delete(entityToDelete);
        }

        /// <summary>
        /// Disposes the unit of work's context. Any other repository holding the same unit of work
        /// loses its context too.
        /// </summary>
        public void Dispose()
        {
            UnitOfWork.Context.Dispose();
        }
    }
}
