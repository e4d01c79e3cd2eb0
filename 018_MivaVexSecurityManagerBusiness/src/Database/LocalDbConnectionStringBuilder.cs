/*
 * Builds Windows-authenticated LocalDB connection strings by inserting the given values unescaped.
 * For example, instance "Inst" and database "Db" give "Server=(LocalDB)\Inst; Initial Catalog=Db;
 * Integrated Security=true;".
 */
namespace MivaVex.SecurityManager.Business.Database
{
    public class LocalDbConnectionStringBuilder
    {
        public static string CreateConnectionStringToLocalDb(string localDbInstance)
        {
            return @"Server=" + GetLocalDbServer(localDbInstance) + "; Integrated Security=true;";
        }

        public static string CreateConnectionStringToLocalDb(string localDbInstance, string databaseName)
        {
            return @"Server=" + GetLocalDbServer(localDbInstance) + "; Initial Catalog=" + databaseName + "; Integrated Security=true;";
        }

        /// <summary>
        /// The third overload also adds AttachDbFilename, so the database file at fileLocationPath
        /// is attached under databaseName.
        /// </summary>
        public static string CreateConnectionStringToLocalDb(string localDbInstance, string databaseName, string fileLocationPath)
        {
            return @"Server=" + GetLocalDbServer(localDbInstance) + "; AttachDbFilename=" + fileLocationPath + "; Initial Catalog=" + databaseName + "; Integrated Security=true;";
        }

        public static string GetLocalDbServer(string localDbInstance)
        {
            return @"(LocalDB)\" + localDbInstance;
        }
    }
}
