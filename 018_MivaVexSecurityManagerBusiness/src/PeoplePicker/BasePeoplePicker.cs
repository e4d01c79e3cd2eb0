using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.SPO.PeoplePicker;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.PeoplePicker
{
    /// <summary>
    /// A registered people picker: searches each of its pickers in turn and joins their results.
    /// Disposing it disposes the SharePoint client context its pickers search through.
    /// </summary>
    public class BasePeoplePicker : IDisposable
    {
        private readonly List<IPeoplePicker> _peoplePickers;
        private readonly ClientContext _clientContext;

        public BasePeoplePicker(List<IPeoplePicker> peoplePickers, ClientContext clientContext)
        {
            _peoplePickers = peoplePickers;
            _clientContext = clientContext;
        }

        public int MaxResultCount => _peoplePickers.Max(p => p.MaxResultCount);

        public List<PeoplePickerPrincipalDTO> Search(string searchTerm, SearchScopeEnum searchScope)
        {
            return _peoplePickers.SelectMany(p => p.Search(searchTerm, searchScope)).ToList();
        }

        public List<PeoplePickerPrincipalDTO> SearchUsersByGuids(List<string> guids, SearchScopeEnum searchScope)
        {
            return _peoplePickers.SelectMany(p => p.SearchUsersByGuids(guids, searchScope)).ToList();
        }

        public void Dispose()
        {
            _clientContext?.Dispose();
        }
    }
}
