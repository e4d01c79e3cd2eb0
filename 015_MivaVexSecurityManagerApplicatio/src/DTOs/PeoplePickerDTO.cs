/*
 * Request payloads for people picker lookups. Both concrete classes share a token and an optional
 * search scope from the base class. One adds a free-text search term and the other a list of GUID
 * strings. Each class has a parameterless constructor and one that passes the token through to the
 * base.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;
using System.Web;

namespace MivaVex.SecurityManager.Application.DTOs
{
    [TypeScript]
    public class PeoplePickerDTO : PeoplePickerDTOBase
    {
        public string SearchTerm { get; set; }

        public PeoplePickerDTO() : base()
        {
        }

        public PeoplePickerDTO(string peoplePickerToken) : base(peoplePickerToken)
        {
        }
    }

    [TypeScript]
    public class GuidPeoplePickerDTO : PeoplePickerDTOBase
    {
        public List<string> Guids { get; set; }

        public GuidPeoplePickerDTO() : base()
        {
        }

        public GuidPeoplePickerDTO(string peoplePickerToken) : base(peoplePickerToken)
        {
        }
    }

    [TypeScript]
    public class PeoplePickerDTOBase
    {
        public string PeoplePickerToken { get; set; }

        /// <summary>
        /// Null by default, so a request that sends no scope leaves it unset.
        /// </summary>
        [TypeScriptIsNullable]
        public SPO.PeoplePicker.SearchScopeEnum? SearchScope { get; set; } = null;

        public PeoplePickerDTOBase()
        {

        }

        public PeoplePickerDTOBase(string peoplePickerToken)
        {
            PeoplePickerToken = peoplePickerToken;
        }
    }


}
