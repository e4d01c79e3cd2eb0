// Stand-in for namespaces of the SharePoint client object model that the callers only name in a
// using line (Taxonomy, Search.Query, DocumentManagement, Sharing), which no registry here serves. The
// README names it.
namespace Microsoft.SharePoint.Client.Taxonomy { internal static class NamespaceMarker { } }
namespace Microsoft.SharePoint.Client.Search.Query { internal static class NamespaceMarker { } }
namespace Microsoft.SharePoint.Client.DocumentManagement { internal static class NamespaceMarker { } }
namespace Microsoft.SharePoint.Client.Sharing { internal static class NamespaceMarker { } }
