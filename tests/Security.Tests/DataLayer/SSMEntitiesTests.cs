/*
 * Tests SSMEntities without reaching a database. Its model metadata loads, every DbSet and
 * navigation produces SQL against dbo tables, and the static connection string and command timeout
 * settings reach new contexts. The static setters run before each parameterless SSMEntities is
 * created.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Linq;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.DataLayer;
using Xunit;

namespace Security.Tests.DataLayer
{
    public class SSMEntitiesTests
    {
        // Never opened: the model's metadata and SQL are built without a server.
        private const string SqlConnectionString = "Data Source=127.0.0.1,1;Initial Catalog=SSM;Integrated Security=True";

        [Fact]
        public void ModelLoadsFromEmbeddedResourcesAndMapsEveryDbSet()
        {
            SSMEntities.SetConnectionString(SqlConnectionString);
            using (var context = new SSMEntities())
            {
                // The metadata workspace is reached through the underlying ObjectContext.
                var workspace = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace;
                var container = workspace.GetEntityContainer("SSMEntities", DataSpace.CSpace);

                // DbSet properties are picked out by their generic type name, DbSet`1.
                var setProperties = typeof(SSMEntities).GetProperties()
                    .Where(p => p.PropertyType.IsGenericType && p.PropertyType.Name == "DbSet`1").ToList();
                // One conceptual entity set per DbSet property means no set is unmapped or extra.
                Assert.Equal(setProperties.Count, container.EntitySets.Count);

                // Building each set's SQL runs the object-to-conceptual-to-store mapping of its entity.
                foreach (var property in setProperties)
                {
                    // A DbSet's ToString returns its SELECT statement, which forces the mapping to
                    // be built.
                    var sql = property.GetValue(context).ToString();
                    Assert.Contains("FROM [dbo].", sql);
                }

                // SystemJob's conceptual key is exactly one member, ID; Single would throw if
                // there were more.
                var jobKey = workspace.GetItem<EntityType>("SSMModel.SystemJob", DataSpace.CSpace).KeyMembers.Single();
                Assert.Equal("ID", jobKey.Name);
                // The AzureCredentialTenantDetails set maps to a table with a different name,
                // CredentialTenantDetails.
                Assert.Contains("[dbo].[CredentialTenantDetails]", context.AzureCredentialTenantDetails.ToString());
            }
        }

        [Fact]
        public void EveryNavigationOfTheEntityClassesTranslatesToAJoin()
        {
            SSMEntities.SetConnectionString(SqlConnectionString);
            using (var context = new SSMEntities())
            {
                var workspace = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace;
                int navigations = 0;
                foreach (var property in typeof(SSMEntities).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.Name == "DbSet`1"))
                {
                    // Conceptual type names are the CLR entity name under the SSMModel namespace.
                    var entityType = workspace.GetItem<EntityType>("SSMModel." + property.PropertyType.GetGenericArguments()[0].Name, DataSpace.CSpace);
                    foreach (var navigation in entityType.NavigationProperties)
                    {
                        // Casting to IQueryable<object> lets the string-based Include apply to any
                        // entity set, and every included navigation must produce a JOIN.
                        Assert.Contains("JOIN", ((IQueryable<object>)property.GetValue(context)).Include(navigation.Name).ToString());
                        navigations++;
                    }
                }

                // Of the 297 navigations the entity classes declare, those with no key column or join table in the model stay out.
                Assert.Equal(270, navigations);
                // The Policy-to-site-collection navigation goes through the PolicySite join table.
                Assert.Contains("[dbo].[PolicySite]", context.Policies.Include(p => p.ConnectedSiteCollections).ToString());
            }
        }

        [Fact]
        public void ConnectionStringAndCommandTimeoutRules()
        {
            SSMEntities.SetPointConnectionString(SqlConnectionString);
            // Setting the Point connection string also sets SqlUtilities.DefaultConnectionString.
            Assert.Equal(SqlConnectionString, SqlUtilities.DefaultConnectionString);
            // DefaultCommandTimeout is static, so its value is saved here and restored in finally
            // for other tests.
            int previous = SSMEntities.DefaultCommandTimeout;
            try
            {
                SSMEntities.DefaultCommandTimeout = 120;
                SSMEntities.DefaultCommandTimeout = 0; // ignored: keeps 120
                using (var context = new SSMEntities())
                {
                    // A context created after the setting takes 120 as its command timeout.
                    Assert.Equal(120, context.Database.CommandTimeout);

                    // The store connection string keeps the given server and database, and it
                    // gains MultipleActiveResultSets and the EntityFramework application name.
                    var store = new SqlConnectionStringBuilder(context.Database.Connection.ConnectionString);
                    Assert.Equal("127.0.0.1,1", store.DataSource);
                    Assert.Equal("SSM", store.InitialCatalog);
                    Assert.True(store.MultipleActiveResultSets);
                    Assert.Equal("EntityFramework", store.ApplicationName);
                }
            }
            finally
            {
                SSMEntities.DefaultCommandTimeout = previous;
            }
        }
    }
}
