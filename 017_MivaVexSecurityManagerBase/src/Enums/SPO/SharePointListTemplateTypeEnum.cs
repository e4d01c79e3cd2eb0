/*
 * List template numbers starting at 100, mostly explicit, plus aliases that share values and,
 * where the target member has one, its description.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Helpers;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.SPO
{
    [TypeScript]
    public enum SharePointListTemplateTypeEnum
    {
        /// <summary>
        /// No member is 0, so default(SharePointListTemplateTypeEnum) has no name and
        /// Enum.IsDefined returns false for it.
        /// </summary>
        CustomList = 100,
        [Description("Document Library")]
        DocumentLibrary = 101,
        /// <summary>
        /// Survey, Links, Announcements and Contacts take 102 to 105 from DocumentLibrary's 101.
        /// Adding a member into this run would push Contacts to 106, the same as Calendar, silently
        /// making it an alias.
        /// </summary>
        Survey,
        Links,
        Announcements,
        Contacts,
        [Description("Calendar")]
        Calendar = 106,
        [Description("Tasks")]
        Tasks = 107,
        DiscussionBoard = 108,
        PictureLibrary = 109,
        DataSources = 110,
        WebTemplateCatalog = 111,
        UserInformation = 112,
        WebPartCatalog = 113,
        ListTemplateCatalog = 114,
        XMLForm = 115,
        MasterPageCatalog = 116,
        NoCodeWorkflows = 117,
        WorkflowProcess = 118,
        WebPageLibrary = 119,
        CustomGrid = 120,
        SolutionCatalog = 121,
        NoCodePublic = 122,
        ThemeCatalog = 123,
        DesignCatalog = 124,
        /// <summary>
        /// Numbers jump from 124 to 130 and grow in larger steps afterwards, so integers in those
        /// gaps have no name.
        /// </summary>
        DataConnectionLibrary = 130,
        WorkflowHistory = 140,
        GanttTasks = 150,
        PromotedLinks = 170,
        TasksWithTimelineAndHierarchy = 171,
        MaintenanceLogLibraryTemplate = 175,
        Meetings = 200,
        Agenda = 201,
        MeetingUser = 202,
        Decision = 204,
        MeetingObjective = 207,
        TextBox = 210,
        ThingsToBring = 211,
        HomePageLibrary = 212,
        ReportLibrary = 433,
        IMEDic = 499,
        ExternalList = 600,
        MySiteDocumentLibrary = 700,
        PageLibrary = 850,
        AssetLibrary = 851,

        // Names other parts use for the members above: each stands for the same value.
        GenericList = CustomList,
        CustomGridList = CustomGrid,
        [Description("Calendar")] Events = Calendar,
        [Description("Calendar")] EventsList = Calendar,
        [Description("Tasks")] TasksList = Tasks,
        ProjectTasksList = TasksWithTimelineAndHierarchy,
        XmlForm = XMLForm,
        MaintenanceLogs = MaintenanceLogLibraryTemplate,
        PagesLibrary = PageLibrary
    }
}
