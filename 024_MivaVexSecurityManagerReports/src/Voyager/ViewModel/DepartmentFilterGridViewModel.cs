using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Reports.Voyager.ViewModel;

/// <summary>
/// Represents a row in the Departments dropdown for filtering reports by user department
/// </summary>
[TypeScript]
public class DepartmentFilterGridViewModel : GridRowData
{
    /// <summary>
    /// The unique identifier for the department (used as value in filtering)
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// The name property (required by grid), but excluded from serialization since we use Department property
    /// </summary>
    [JsonIgnore]
    public override string Name { get; set; }

    /// <summary>
    /// The displayed department name
    /// </summary>
    [ColumnDefinition(HeaderText = "Department", MinWidth = 200)]
    public string Department { get; set; }

    /// <summary>
    /// Entity type is Department
    /// </summary>
    public override EntityTypeEnum EntityType => EntityTypeEnum.Department;
}
