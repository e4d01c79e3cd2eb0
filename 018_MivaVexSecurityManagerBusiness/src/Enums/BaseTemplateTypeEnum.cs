/*
 * Maps list template kinds to fixed integer codes, each with a readable label through
 * DescriptionAttribute, and tags the type with the TypeScript attribute. Every value is set
 * explicitly, so declaration order never changes a number. The codes are sparse and grouped into
 * bands such as 100–125, 200–212 for meeting lists and 301–303 for blog lists. Reflection-based
 * readers see two names per member, the member name and the Description text, and these often
 * differ. Enum.GetValues returns members sorted by unsigned value, so InvalidType (-1, read as
 * 0xFFFFFFFF) comes last, not first.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;


namespace MivaVex.SecurityManager.Business.Enums
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/office/microsoft.sharepoint.client.templatetype_members.aspx?f=255&MSPPError=-2147217396
    /// </summary>
    [TypeScript]
    public enum BaseTemplateTypeEnum
    {
        /// <summary>
        /// The only negative member, kept outside the template range as a sentinel; its label reads
        /// Not used rather than naming a template.
        /// </summary>
        [Description("Not used")]
        InvalidType = -1,

        /// <summary>
        /// Zero is what default(BaseTemplateTypeEnum) and an unassigned field hold, so an unset
        /// value reads as NoListTemplate, not InvalidType.
        /// </summary>
        [Description("Unspecified list type")]
        NoListTemplate = 0, 
        [Description("Custom list")]
        GenericList = 100, 
        [Description("Document library")]
        DocumentLibrary = 101, 
        [Description("Survey")]
        Survey = 102, 
        [Description("Links")]
        Links = 103,
        [Description("Announcements")]
        Announcements = 104, 
        [Description("Contacts")]
        Contacts = 105,
        /// <summary>
        /// The member name and the label differ here: Events carries the label Calendar, so lookup
        /// by name and lookup by description give different strings. GanttTasks (Project Tasks) and
        /// WebPageLibrary (Wiki Page Library) differ in the same way.
        /// </summary>
        [Description("Calendar")]
        Events = 106,
        [Description("Tasks")]
        Tasks = 107, 
        [Description("Discussion board")]
        DiscussionBoard = 108, 
        [Description("Picture library")]
        PictureLibrary = 109, 
        [Description("Data sources for a site")]
        DataSources = 110,
        [Description("Site template gallery")]
        WebTemplateCatalog = 111, 
        [Description("User Information")]
        UserInformation = 112,
        [Description("Web Part gallery")]
        WebPartCatalog = 113,
        [Description("List Template gallery")]
        ListTemplateCatalog = 114, 
        [Description("XML Form library")]
        XMLForm = 115,
        [Description("Master Page gallery")]
        MasterPageCatalog = 116,
        [Description("No Code Workflows")]
        NoCodeWorkflows = 117,
        [Description("Custom Workflow Process")]
        WorkflowProcess = 118,
        [Description("Wiki Page Library")]
        WebPageLibrary = 119,
        [Description("Custom grid for a list")]
        CustomGrid = 120,
        [Description("Solutions")]
        SolutionCatalog = 121,
        [Description("No Code Public Workflow")]
        NoCodePublic = 122,
        [Description("Themes")]
        ThemeCatalog = 123,
        [Description("Design Catalog")]
        DesignCatalog = 124,
        [Description("AppData Catalog")]
        AppDataCatalog = 125,
        [Description("Data connection library for sharing information about external data connections")]
        DataConnectionLibrary = 130,
        [Description("Workflow History")]
        WorkflowHistory = 140,
        [Description("Project Tasks")]
        GanttTasks = 150,
        [Description("Help Library")]
        HelpLibrary = 151,
        [Description("Access Request List")]
        AccessRequest = 160,
        [Description("Tasks with Timeline and Hierarchy")]
        TasksWithTimelineAndHierarchy = 171,
        [Description("Maintenance Logs Library")]
        MaintenanceLogs = 175,
        /// <summary>
        /// Codes 200 to 212 have a (Meeting) suffix in their labels. Codes 203, 205, 206, 208 and
        /// 209 have no member, so casting them gives an unnamed value for which Enum.IsDefined
        /// returns false.
        /// </summary>
        [Description("Meeting Series (Meeting)")]
        Meetings = 200,
        [Description("Agenda (Meeting)")]
        Agenda = 201,
        [Description("Attendees (Meeting)")]
        MeetingUser = 202,
        [Description("Decisions (Meeting)")]
        Decision = 204,
        [Description("Objectives (Meeting)")]
        MeetingObjective = 207,
        [Description("Text Box (Meeting)")]
        TextBox = 210,
        [Description("Things To Bring (Meeting)")]
        ThingsToBring = 211,
        [Description("Workspace Pages (Meeting)")]
        HomePageLibrary = 212,
        /// <summary>
        /// Codes 301 to 303 form the blog group, labeled with a (Blog) suffix.
        /// </summary>
        [Description("Posts (Blog)")]
        Posts = 301,
        [Description("Comments (Blog)")]
        Comments = 302,
        [Description("Categories (Blog)")]
        Categories = 303,
        [Description("Facility")]
        Facility = 402,
        [Description("Whereabouts")]
        Whereabouts = 403,
        [Description("Call Track")]
        CallTrack = 404,
        [Description("Circulation")]
        Circulation = 405,
        [Description("Timecard")]
        Timecard = 420,
        [Description("Holidays")]
        Holidays = 421,
        [Description("IME (Input Method Editor) Dictionary")]
        IMEDic = 499,
        [Description("MicroFeed")]
        MicroFeed = 544,
        [Description("External")]
        ExternalList = 600,
        [Description("MySite Document Library")]
        MySiteDocumentLibrary = 700,
        [Description("Issue tracking")]
        IssueTracking = 1100,
        [Description("Administrator Tasks")]
        AdminTasks = 1200,
        [Description("Health Rules")]
        HealthRules = 1220,
        [Description("Health Reports")]
        HealthReports = 1221,
        [Description("Draft Apps library in Developer Site")]
        DeveloperSiteDraftApps = 1230,
        [Description("Access App")]
        AccessApp = 3100,
        [Description("Alchemy Mobile Form")]
        AlchemyMobileForm = 3101,
        [Description("Alchemy Approval Workflow")]
        AlchemyApprovalWorkflow = 3102,
        /// <summary>
        /// At 3300 this is the highest code in the type; the members declared after it fall back
        /// into lower bands.
        /// </summary>
        [Description("Sharing Links")]
        SharingLinks = 3300,

        /// <summary>
        /// Full asset library with support for non-image asset types.
        /// Value: 851
        /// </summary>
        [Description("Asset Library")]
        AssetLibrary = 851,
        /// <summary>
        /// Declared after SharingLinks but numbered 170, which places it between AccessRequest
        /// (160) and TasksWithTimelineAndHierarchy (171) in any output sorted by value.
        /// </summary>
        [Description("Promoted Links")]
        PromotedLinks = 170,

        /// <summary>
        /// Report Library.
        /// Value: 433.
        /// </summary>
        [Description("Report Library")]
        ReportLibrary = 433,
    }
}
