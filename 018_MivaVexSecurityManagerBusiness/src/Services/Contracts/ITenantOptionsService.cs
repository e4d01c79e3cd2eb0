/*
 * Declares per-tenant option storage keyed by a TenantOptionIDEnum and a tenant id. Reads return
 * an untyped object, go through a class-constrained generic getter, or use typed getters for
 * string, bool, int, DateTime, TimeSpan and System.Drawing Image. Writes use the matching
 * UpdateOption overloads.
 */
using MivaVex.SecurityManager.Business.Enums;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface ITenantOptionsService
    {
        Task<object> GetOption(TenantOptionIDEnum optionID, int tenantID);
        /// <summary>
        /// The class constraint rules out value types, so those go through the typed getters such
        /// as GetOption_Bool.
        /// </summary>
        Task<T> GetOption<T>(TenantOptionIDEnum optionID, int tenantID) where T : class;
        Task<string> GetOption_String(TenantOptionIDEnum optionID, int tenantID);
        Task<bool> GetOption_Bool(TenantOptionIDEnum optionID, int tenantID);
        Task<int> GetOption_Integer(TenantOptionIDEnum optionID, int tenantID);
        Task<DateTime> GetOption_DateTime(TenantOptionIDEnum optionID, int tenantID);
        Task<TimeSpan> GetOption_TimeSpan(TenantOptionIDEnum optionID, int tenantID);
        Task<Image> GetOption_Image(TenantOptionIDEnum optionID, int tenantID);
        /// <summary>
        /// Synchronous and takes no tenant id.
        /// </summary>
        object GetDefaultOption(TenantOptionIDEnum optionID);
        Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, object value);
        Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, bool value);
        Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, TimeSpan value);
        Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, DateTime value);
        Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, int value);
        Task UpdateOption(TenantOptionIDEnum optionID, int tenantID, Image value);
    }
}
