/*
 * Builds the list of token audiences accepted for a client app, from the web app host name plus
 * extra audiences stored in global options. Both values are cached in fields: InitValidAudiences
 * loads them, and UpdateHostName refreshes only the host name. AddAdditionalValidAudience appends
 * to the cached list and writes the whole list back.
 */
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Security
{
    public class ValidAudiencesService : IValidAudiencesService
    {
        private readonly IGlobalOptionsService _globalOptionsService;

        /// <summary>
        /// Empty until InitValidAudiences or UpdateHostName runs. GetValidAudiences would then
        /// throw a UriFormatException.
        /// </summary>
        private string _webHostName = string.Empty;
        private List<string> _additionalValidAudiences = new List<string>();

        public ValidAudiencesService(IGlobalOptionsService globalOptionsService)
        {
            _globalOptionsService = globalOptionsService;
        }

        public async Task InitValidAudiences()
        {
            _webHostName = await _globalOptionsService.GetOption_String(OptionIDEnum.WebAppHostName);
            _additionalValidAudiences = await _globalOptionsService.GetOption<List<string>>(OptionIDEnum.ValidAudiences);
        }

        public async Task AddAdditionalValidAudience(string audience)
        {
            // Comparison is exact and case-sensitive, so an existing entry leaves the list and
            // storage unchanged.
            if (_additionalValidAudiences.Any(x => x == audience))
            {
                return;
            }

            _additionalValidAudiences.Add(audience);

            // The full list is persisted, not just the new entry.
            await _globalOptionsService.UpdateOption(OptionIDEnum.ValidAudiences, _additionalValidAudiences);
        }

        public async Task UpdateHostName()
        {
            _webHostName = await _globalOptionsService.GetOption_String(OptionIDEnum.WebAppHostName);
        }

        public List<string> GetValidAudiences(string clientAppId)
        {
            var baseUrl = new Uri(_webHostName);
            var validAudiences = new List<string> {
                        "api://" + baseUrl.Authority + "/" + clientAppId,
                        clientAppId
                    };

            // Stored extra audiences come after the two built ones, in stored order.
            validAudiences.AddRange(_additionalValidAudiences);

            return validAudiences;
        }
    }
}
