/*
 * Drives the protected collection-sync helpers of EfDomainEntityMapper through ChildrenMapper,
 * which maps Item children and Label values onto Notification rows tracked by a PointDbContext.
 * Each test runs twice, once with the independent flag off and once with it on. Each run attaches
 * two rows, then syncs a list that keeps one of them and adds a new one. The dropped row's EF
 * entry state shows the difference: Deleted when the flag is off, Unchanged when it is on.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.SecurityManager.DataLayer;
using Xunit;

namespace Security.Tests.PointInfrastructure
{
    /// <summary>Child collections are synced into the EF rows the context tracks; nothing here
    /// reaches a database (the connection is never opened).</summary>
    public class EfDomainEntityMapperTests
    {
        private class ChildrenMapper : EfDomainEntityMapper<Item, List<Notification>>
        {
            public ChildrenMapper(UnitOfWork unitOfWork) : base(unitOfWork) { }

            /// <summary>
            /// Passed as the last argument to both sync helpers; the theories set it through the
            /// mapper factory.
            /// </summary>
            public bool Independent;

            /// <summary>
            /// Rows are matched to children by id; the first lambda copies a child's id and name
            /// onto its row, whether that row was matched or newly created.
            /// </summary>
            public override void MapToEfDto(Item domainEntity, List<Notification> dto) =>
                mapDomainEntitiesCollectionToEfDtos<Child, Notification>(domainEntity.Children, dto,
                    (child, row) => { row.ID = child.Id; row.Content = child.Name; },
                    (child, row) => child.Id == row.ID, Independent);

            /// <summary>
            /// Labels have no id: a row is kept when the Label rebuilt from its content equals a
            /// label in the list, and new rows are built only for labels that have no equal row.
            /// </summary>
            public void MapLabels(IReadOnlyCollection<Label> labels, List<Notification> rows) =>
                mapValueObjectCollectionToEfEntities(labels, rows, label => new Notification { Content = label.Text },
                    row => new Label(row.Content), Independent);

            public override Item MapToDomainEntity(List<Notification> dto) => throw new System.NotSupportedException();
        }

        private static (PointDbContext, ChildrenMapper) mapper(bool independent)
        {
            SSMEntities.SetConnectionString("Data Source=127.0.0.1,1;Initial Catalog=SSM;Integrated Security=True");
            // Plain rows, not lazy-loading proxies: nothing here loads, and Mono's runtime type
            // emitting is kept out of the parallel test run.
            var context = new PointDbContext();
            context.Configuration.ProxyCreationEnabled = false;
            // No events dispatcher is given, and nothing in these tests commits.
            return (context, new ChildrenMapper(new UnitOfWork(null, context)) { Independent = independent });
        }

        private static Notification attached(PointDbContext context, int id, string content)
        {
            var row = new Notification { ID = id, Content = content };
            // Attaching makes the context track the row as Unchanged, so any later state change
            // comes from the mapper.
            context.Notifications.Attach(row);
            return row;
        }

        [Theory]
        [InlineData(false, EntityState.Deleted)]
        [InlineData(true, EntityState.Unchanged)]
        public void ChildrenAreMatchedUpdatedAddedAndLeftoversDropped(bool independent, EntityState leftoverState)
        {
            var (context, map) = mapper(independent);
            using (context)
            {
                var kept = attached(context, 1, "old");
                var leftover = attached(context, 2, "gone");
                var rows = new List<Notification> { kept, leftover };
                var item = new Item(10);
                item.Children.Add(new Child(1, "renamed"));
                item.Children.Add(new Child(3, "new"));

                map.MapToEfDto(item, rows);

                // The kept row stays first and the new child's row is appended; the leftover
                // leaves the list in both modes, and only its tracked state differs.
                Assert.Equal(new[] { 1, 3 }, rows.Select(x => x.ID));
                Assert.Same(kept, rows[0]);
                Assert.Equal("renamed", kept.Content);
                Assert.Equal("new", rows[1].Content);
                Assert.Equal(leftoverState, context.Entry(leftover).State);
            }
        }

        [Theory]
        [InlineData(false, EntityState.Deleted)]
        [InlineData(true, EntityState.Unchanged)]
        public void ValueObjectsAreSyncedByEquality(bool independent, EntityState leftoverState)
        {
            var (context, map) = mapper(independent);
            using (context)
            {
                var kept = attached(context, 1, "red");
                var leftover = attached(context, 2, "green");
                var rows = new List<Notification> { kept, leftover };

                map.MapLabels(new[] { new Label("red"), new Label("blue") }, rows);

                Assert.Equal(new[] { "red", "blue" }, rows.Select(x => x.Content));
                Assert.Same(kept, rows[0]);
                // An equal label leaves its row untouched, not even marked Modified.
                Assert.Equal(EntityState.Unchanged, context.Entry(kept).State);
                Assert.Equal(leftoverState, context.Entry(leftover).State);
            }
        }
    }
}
