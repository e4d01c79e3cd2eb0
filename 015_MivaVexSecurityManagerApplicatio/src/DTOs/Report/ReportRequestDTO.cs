/*
 * Carries a report request: the required report type plus optional filter selections and a filter
 * hash. Filters and QueryFilters both map a Guid to a FilterSelection.
 */
using MivaVex.SecurityManager.Base.Extensions.DTO;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TransferObjects;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Base.Reports;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.Collections.Generic;
using static MivaVex.SecurityManager.Business.Filters.FilterSettings;

namespace MivaVex.SecurityManager.Application.DTOs.Report
{
    // APIexport
    // TSexport:default
    [TypeScript]
    public class ReportRequestDTO
    {
        // TSemit
        public ReportTypeEnum ReportType { get; set; }

        /// <summary>
        /// This property and the two after it carry TypeScriptIsNullable, which ReportType does
        /// not.
        /// </summary>
        [TypeScriptIsNullable]
        public Dictionary<Guid, FilterSelection> Filters { get; set; }

        [TypeScriptIsNullable]
        public string FilterHash { get; set; }

        [TypeScriptIsNullable]
        public Dictionary<Guid, FilterSelection> QueryFilters { get; set; }
    }
}
