using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Audit.Model;

namespace MivaVex.SecurityManager.Business.Audit
{
    /// <summary>
    /// Service to handle audit information for a report row
    /// </summary>
    public interface IAuditRowInfoService
    {
        List<AuditRowQueryInput> GetRowAuditInfoQuery(AuditInfoDTO auditInfoDto);

        Task<AuditInfo> GetAuditRowInfo(IEnumerable<List<AuditData>> auditData, AuditInfoEnum auditInfoType, int tenantId);
    }
}
