/*
 * A list of filter values plus an operator, OR by default; HasMembers is false for a null or empty
 * list.
 */
using MivaVex.SecurityManager.Business.Audit.Query.Enum;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    public class QueryableCollection<T> : IQueryableProperty
    {
        public ListQueryOperatorEnum Operator { get; set; } = ListQueryOperatorEnum.OR;

        public List<T> List { get; set; }

        public bool HasMembers() 
        {
            return List != null && List.Any();
        }
    }

}
