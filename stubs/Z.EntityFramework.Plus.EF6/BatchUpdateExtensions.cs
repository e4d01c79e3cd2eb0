// Stand-in for Z.EntityFramework.Plus.EF6 (batch operations for Entity Framework 6), which no
// registry here serves. The README names it. Holds the batch Update that the callers use; it does
// the work through Entity Framework 6: the rows the query selects are loaded, given the values of
// the member-init expression and saved.
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Z.EntityFramework.Plus
{
    public static class BatchUpdateExtensions
    {
        /// <summary>
        /// Sets, on every row the query selects, the members that updateFactory's member-init
        /// assigns (each value is worked out against the row, so it may read the row's own
        /// members), saves them and returns how many rows were updated.
        /// </summary>
        public static int Update<T>(this IQueryable<T> query, Expression<Func<T, T>> updateFactory) where T : class
        {
            if (!(updateFactory.Body is MemberInitExpression memberInit))
            {
                throw new ArgumentException("The update expression must be a member-init expression: x => new T { Member = value }.", nameof(updateFactory));
            }

            ParameterExpression row = updateFactory.Parameters[0];
            var setters = memberInit.Bindings.Select(binding =>
            {
                if (!(binding is MemberAssignment assignment))
                {
                    throw new ArgumentException("Only member assignments can be used in an update expression.", nameof(updateFactory));
                }

                Func<T, object> value = Expression.Lambda<Func<T, object>>(
                    Expression.Convert(assignment.Expression, typeof(object)), row).Compile();
                return new Action<T>(entity => setMember(entity, assignment.Member, value(entity)));
            }).ToList();

            var rows = query.ToList();
            foreach (T entity in rows)
            {
                setters.ForEach(set => set(entity));
            }

            if (rows.Count > 0)
            {
                saveChanges(query);
            }

            return rows.Count;
        }

        private static void setMember(object entity, MemberInfo member, object value)
        {
            if (member is PropertyInfo property)
            {
                property.SetValue(entity, value);
            }
            else
            {
                ((FieldInfo)member).SetValue(entity, value);
            }
        }

        /// <summary>
        /// Saves through the context the query was made from: a DbContext's DbSet (its query
        /// keeps the context internally) or an ObjectContext's ObjectQuery.
        /// </summary>
        private static void saveChanges(IQueryable query)
        {
            if (query is ObjectQuery objectQuery)
            {
                objectQuery.Context.SaveChanges();
                return;
            }

            object internalQuery = getMember(query, "InternalQuery");
            object internalContext = internalQuery != null ? getMember(internalQuery, "InternalContext") : getMember(query.Provider, "_internalContext");
            if (internalContext != null && getMember(internalContext, "Owner") is DbContext dbContext)
            {
                dbContext.SaveChanges();
                return;
            }

            throw new NotSupportedException("The query is not an Entity Framework 6 query.");
        }

        private static object getMember(object target, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null)
                {
                    return property.GetValue(target);
                }

                FieldInfo field = type.GetField(name, flags);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }

            return null;
        }
    }
}
