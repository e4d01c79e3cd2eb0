/*
 * Builds a tenant's alert history for a time window. It loads the alert instances the given
 * security context can see, then asks the repository for history entries of only those instance
 * IDs, and maps each entry into a DTO with AutoMapper. Each DTO is first re-mapped into a subtype
 * that matches its alert scope, then gets the fields of its owning alert instance mapped onto it.
 * A second method maps the details of a single history entry, looked up by its ID.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.DTO.Alerts.History;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class AlertHistoryService : IAlertHistoryService
    {
        private readonly IAlertService _alertService;
        private readonly IAlertRepository _alertRepository;
        private readonly IMapper _mapper;

        public AlertHistoryService(
            IAlertService alertService,
            IAlertRepository alertRepository,
            IMapper mapper)
        {
            this._alertService = alertService;
            this._alertRepository = alertRepository;
            this._mapper = mapper;
        }

        public async Task<IEnumerable<AlertHistoryDTO>> GetAlertsHistory(int tenantId, DateTime startTimeUTC, DateTime endTimeUTC, IPointSecurityContext pointSecurityContext)
        {
            // Keyed by instance ID so each history entry can find its instance directly below;
            // ToDictionary throws if two instances share an ID.
            var alertInstancesDictionary = (await _alertService.GetAllAlertInstances(tenantId, pointSecurityContext))
                .ToDictionary(x => x.Id, x => x);
            var alertInstancesIDs = alertInstancesDictionary.Keys;

            // Passing only the visible instance IDs limits the query to alerts this security
            // context returned; the call cannot be cancelled.
            var alertsHistory = await _alertRepository.GetAlertsHistory(alertInstancesIDs, startTimeUTC, endTimeUTC, System.Threading.CancellationToken.None);

            var alertsHistoryDtos = alertsHistory.Select(ah => _mapper.Map<Base.Alerts.History.AlertHistoryEntry, AlertHistoryDTO>(ah));

            // Deferred: these mappings run only when the caller enumerates the result, and again
            // on each enumeration, creating new DTO objects every time.
            var updatedAlertsHistory = alertsHistoryDtos.Select(ah =>
            {
                AlertHistoryDTO encapsulatedAlertHistory;

                switch (ah.AlertScope)
                {
                    case AlertScopeEnum.Site:
                        encapsulatedAlertHistory = _mapper.Map<AlertHistoryDTO, SiteAlertHistoryDTO>(ah);
                        break;
                    case AlertScopeEnum.SharePointObject:
                        encapsulatedAlertHistory = _mapper.Map<AlertHistoryDTO, SpObjectAlertHistoryDTO>(ah);
                        break;
                    case AlertScopeEnum.User:
                        encapsulatedAlertHistory = _mapper.Map<AlertHistoryDTO, UserAlertHistoryDTO>(ah);
                        break;
                    default:
                        encapsulatedAlertHistory = ah;
                        break;
                }

                // Maps the owning instance onto the scope-specific DTO in place and returns that
                // same object; an entry whose AlertInstanceId is not among the loaded instances
                // throws KeyNotFoundException.
                return _mapper.Map(alertInstancesDictionary[ah.AlertInstanceId], encapsulatedAlertHistory);
            });

            return updatedAlertsHistory;
        }

        public async Task<AlertHistoryDetailsDTO> GetAlertHistoryDetails(Guid alertHistoryId)
        {
            var alertHistoryDetails = await _alertRepository.GetAlertHistoryDetails(alertHistoryId, System.Threading.CancellationToken.None);
            var alertHistoryDetailsDTO = _mapper.Map<Base.Alerts.History.AlertHistoryDetailsEntry, AlertHistoryDetailsDTO>(alertHistoryDetails);

            return alertHistoryDetailsDTO;
        }
    }
}
