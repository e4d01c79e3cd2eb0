/*
 * Grid row that holds one entity's usage for each workload. MapWorkloads fills the numeric columns
 * from a list of name-and-usage pairs; workloads that are absent from the list become zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Reports.Voyager.ViewModel;

[TypeScript]
public class ActivityRowViewModel
{
    [ColumnDefinition]
    public string DisplayName { get; set; }

    [ColumnDefinition]
    public double Teams { get; set; }

    [ColumnDefinition]
    public double Calls { get; set; }

    [ColumnDefinition]
    public double Stream { get; set; }

    [ColumnDefinition]
    public double PowerBi { get; set; }

    [ColumnDefinition]
    public double PowerApps { get; set; }

    [ColumnDefinition]
    public double Yammer { get; set; }

    [ColumnDefinition]
    public double Exchange { get; set; }

    [ColumnDefinition]
    public double Sharepoint { get; set; }

    /// <summary>
    /// Each property is filled by finding the entry whose Workload equals the enum member's name,
    /// ignoring case. For example, an entry {Workload = "calls", Usage = 3} sets Calls to 3. If two
    /// entries match, only the first counts. A null list makes FirstOrDefault throw.
    /// </summary>
    public void MapWorkloads(List<WorkloadUsage> workloads)
    {
        double mapWorkload(ActivityWorkloadsEnum workloadType)
        {
            string workloadName = workloadType.ToString();
            WorkloadUsage item = workloads.FirstOrDefault(x => x.Workload.Equals(workloadName, StringComparison.OrdinalIgnoreCase));

            return item == null ? 0 : item.Usage;
        }

        // Some columns read differently named members. Teams comes from
        // TeamsUserActivityUserDetail, Yammer from YammerActivityUserDetail and Exchange from
        // EmailActivityUserDetail, so a workload must use these names to appear here.
        Teams = mapWorkload(ActivityWorkloadsEnum.TeamsUserActivityUserDetail);
        Calls = mapWorkload(ActivityWorkloadsEnum.Calls);
        Stream = mapWorkload(ActivityWorkloadsEnum.Stream);
        PowerBi = mapWorkload(ActivityWorkloadsEnum.PowerBI);
        PowerApps = mapWorkload(ActivityWorkloadsEnum.PowerApps);
        Yammer = mapWorkload(ActivityWorkloadsEnum.YammerActivityUserDetail);
        Exchange = mapWorkload(ActivityWorkloadsEnum.EmailActivityUserDetail);
        Sharepoint = mapWorkload(ActivityWorkloadsEnum.Sharepoint);
    }
}
