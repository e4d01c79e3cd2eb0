/*
 * Counts of the files a user viewed, created, edited and shared, exported for TypeScript
 * generation.
 */
namespace MivaVex.SecurityManager.Base.DTO.Audit
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class UserAnalyticsData
    {
        public int FilesViewed { get; set; }
        public int FilesCreated { get; set; }
        public int FilesEdited { get; set; }
        public int FilesShared { get; set; }
    }
}
