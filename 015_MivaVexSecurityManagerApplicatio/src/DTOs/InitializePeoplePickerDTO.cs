/*
 * Request payload for setting up a people picker: it carries the target settings object and the
 * picker type enum, both as settable properties.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.PeoplePicker;
using System.Web;

namespace MivaVex.SecurityManager.Application.DTOs
{
    [TypeScript]
    public class InitializePeoplePickerDTO
    {
        public PeoplePickerTargetSettings TargetObjectIdentity { get; set; }

        public PeoplePickerTypeEnum PeoplePickerType { get; set; }
    }
}
