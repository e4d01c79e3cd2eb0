using System.Collections.Generic;
using System.ComponentModel;

namespace MivaVex.SecurityManager.SPO.Enums
{
    /// <summary>
    /// Specifies the base template identifier
    /// </summary>
    public enum BaseTemplateTypeEnum
    {
        /// <summary>
        /// Not used
        /// </summary>
        [Description("Not used")]
        InvalidType = -1,

        /// <summary>
        /// Unspecified list type
        /// </summary>
        [Description("Unspecified list type")]
        NoListTemplate = 0,

        /// <summary>
        /// Custom list
        /// </summary>
        [Description("Custom list")]
        GenericList = 100,

        /// <summary>
        /// Document library
        /// </summary>
        [Description("Document library")]
        DocumentLibrary = 101,

        /// <summary>
        /// Survey
        /// </summary>
        [Description("Survey")]
        Survey = 102,

        /// <summary>
        /// Links
        /// </summary>
        [Description("Links")]
        Links = 103,

        /// <summary>
        /// Announcements
        /// </summary>
        [Description("Announcements")]
        Announcements = 104,
        
        /// <summary>
        /// Contacts
        /// </summary>
        [Description("Contacts")]
        Contacts = 105,

        /// <summary>
        /// Calendar
        /// </summary>
        [Description("Calendar")]
        Events = 106,

        /// <summary>
        /// Tasks
        /// </summary>
        [Description("Tasks")]
        Tasks = 107,

        /// <summary>
        /// Discussion board
        /// </summary>
        [Description("Discussion board")]
        DiscussionBoard = 108,

        /// <summary>
        /// Picture library
        /// </summary>
        [Description("Picture library")]
        PictureLibrary = 109,

        /// <summary>
        /// Data sources for a site
        /// </summary>
        [Description("Data sources for a site")]
        DataSources = 110,

        /// <summary>
        /// Site template gallery
        /// </summary>
        [Description("Site template gallery")]
        WebTemplateCatalog = 111,

        /// <summary>
        /// User Information
        /// </summary>
        [Description("User Information")]
        UserInformation = 112,

        /// <summary>
        /// Web Part gallery
        /// </summary>
        [Description("Web Part gallery")]
        WebPartCatalog = 113,

        /// <summary>
        /// List Template gallery
        /// </summary>
        [Description("List Template gallery")]
        ListTemplateCatalog = 114,

        /// <summary>
        /// XML Form library
        /// </summary>
        [Description("XML Form library")]
        XMLForm = 115,

        /// <summary>
        /// Master Page gallery
        /// </summary>
        [Description("Master Page gallery")]
        MasterPageCatalog = 116,

        /// <summary>
        /// No Code Workflows
        /// </summary>
        [Description("No Code Workflows")]
        NoCodeWorkflows = 117,

        /// <summary>
        /// Custom Workflow Process
        /// </summary>
        [Description("Custom Workflow Process")]
        WorkflowProcess = 118,

        /// <summary>
        /// Wiki Page Library
        /// </summary>
        [Description("Wiki Page Library")]
        WebPageLibrary = 119,

        /// <summary>
        /// Custom grid for a list
        /// </summary>
        [Description("Custom grid for a list")]
        CustomGrid = 120,

        /// <summary>
        /// Solutions
        /// </summary>
        [Description("Solutions")]
        SolutionCatalog = 121,

        /// <summary>
        /// No Code Public Workflow
        /// </summary>
        [Description("No Code Public Workflow")]
        NoCodePublic = 122,

        /// <summary>
        /// Themes
        /// </summary>
        [Description("Themes")]
        ThemeCatalog = 123,

        /// <summary>
        /// Design Catalog
        /// </summary>
        [Description("Design Catalog")]
        DesignCatalog = 124,

        /// <summary>
        /// AppData Catalog
        /// </summary>
        [Description("AppData Catalog")]
        AppDataCatalog = 125,

        /// <summary>
        /// Data connection library for sharing information about external data connections
        /// </summary>
        [Description("Data connection library for sharing information about external data connections")]
        DataConnectionLibrary = 130,

        /// <summary>
        /// Workflow History
        /// </summary>
        [Description("Workflow History")]
        WorkflowHistory = 140,

        /// <summary>
        /// Project Tasks
        /// </summary>
        [Description("Project Tasks")]
        GanttTasks = 150,

        /// <summary>
        /// Help Library
        /// </summary>
        [Description("Help Library")]
        HelpLibrary = 151,

        /// <summary>
        /// Access Request List
        /// </summary>
        [Description("Access Request List")]
        AccessRequest = 160,

        /// <summary>
        /// Tasks with Timeline and Hierarchy
        /// </summary>
        [Description("Tasks with Timeline and Hierarchy")]
        TasksWithTimelineAndHierarchy = 171,

        /// <summary>
        /// Maintenance Logs Library
        /// </summary>
        [Description("Maintenance Logs Library")]
        MaintenanceLogs = 175,

        /// <summary>
        /// Meeting Series (Meeting)
        /// </summary>
        [Description("Meeting Series (Meeting)")]
        Meetings = 200,

        /// <summary>
        /// Agenda (Meeting)
        /// </summary>
        [Description("Agenda (Meeting)")]
        Agenda = 201,

        /// <summary>
        /// Attendees (Meeting)
        /// </summary>
        [Description("Attendees (Meeting)")]
        MeetingUser = 202,

        /// <summary>
        /// Decisions (Meeting)
        /// </summary>
        [Description("Decisions (Meeting)")]
        Decision = 204,

        /// <summary>
        /// Objectives (Meeting)
        /// </summary>
        [Description("Objectives (Meeting)")]
        MeetingObjective = 207,

        /// <summary>
        /// Text Box (Meeting)
        /// </summary>
        [Description("Text Box (Meeting)")]
        TextBox = 210,

        /// <summary>
        /// Things To Bring (Meeting)
        /// </summary>
        [Description("Things To Bring (Meeting)")]
        ThingsToBring = 211,

        /// <summary>
        /// Workspace Pages (Meeting)
        /// </summary>
        [Description("Workspace Pages (Meeting)")]
        HomePageLibrary = 212,

        /// <summary>
        /// Posts (Blog)
        /// </summary>
        [Description("Posts (Blog)")]
        Posts = 301,

        /// <summary>
        /// Comments (Blog)
        /// </summary>
        [Description("Comments (Blog)")]
        Comments = 302,

        /// <summary>
        /// Categories (Blog)
        /// </summary>
        [Description("Categories (Blog)")]
        Categories = 303,   

        /// <summary>
        /// Facility
        /// </summary>
        [Description("Facility")]
        Facility = 402,       

        /// <summary>
        /// Whereabouts
        /// </summary>
        [Description("Whereabouts")]
        Whereabouts = 403,      
        
        /// <summary>
        /// Call Track
        /// </summary>
        [Description("Call Track")]
        CallTrack = 404,     

        /// <summary>
        /// Circulation
        /// </summary>
        [Description("Circulation")]
        Circulation = 405,        

        /// <summary>
        /// Timecard
        /// </summary>
        [Description("Timecard")]
        Timecard = 420,

        /// <summary>
        /// Holidays
        /// </summary>
        [Description("Holidays")]
        Holidays = 421,  
        
        /// <summary>
        /// IME (Input Method Editor) Dictionary
        /// </summary>
        [Description("IME (Input Method Editor) Dictionary")]
        IMEDic = 499, 

        /// <summary>
        /// MicroFeed
        /// </summary>
        [Description("MicroFeed")]
        MicroFeed = 544,

        /// <summary>
        /// External
        /// </summary>
        [Description("External")]
        ExternalList = 600,     

        /// <summary>
        /// MySite Document Library
        /// </summary>
        [Description("MySite Document Library")]
        MySiteDocumentLibrary = 700, 

        /// <summary>
        /// Issue tracking
        /// </summary>
        [Description("Issue tracking")]
        IssueTracking = 1100,

        /// <summary>
        /// Administrator Tasks
        /// </summary>
        [Description("Administrator Tasks")]
        AdminTasks = 1200,

        /// <summary>
        /// Health Rules
        /// </summary>
        [Description("Health Rules")]
        HealthRules = 1220,

        /// <summary>
        /// Health Reports
        /// </summary>
        [Description("Health Reports")]
        HealthReports = 1221,

        /// <summary>
        /// Draft Apps library in Developer Site
        /// </summary>
        [Description("Draft Apps library in Developer Site")]
        DeveloperSiteDraftApps = 1230,

        /// <summary>
        /// Access App
        /// </summary>
        [Description("Access App")]
        AccessApp = 3100,

        /// <summary>
        /// Alchemy Mobile Form
        /// </summary>
        [Description("Alchemy Mobile Form")]
        AlchemyMobileForm = 3101,

        /// <summary>
        /// Alchemy Approval Workflow
        /// </summary>
        [Description("Alchemy Approval Workflow")]
        AlchemyApprovalWorkflow = 3102,

        /// <summary>
        /// Sharing Links
        /// </summary>
        [Description("Sharing Links")]
        SharingLinks = 3300,

        /// <summary>
        /// Asset Library
        /// </summary>
        [Description("Asset Library")]
        AssetLibrary = 851,

        /// <summary>
        /// Promoted Links
        /// </summary>
        [Description("Promoted Links")]
        PromotedLinks = 170,

        /// <summary>
        /// Report Library
        /// </summary>
        [Description("Report Library")]
        ReportLibrary = 433,
    }
}
