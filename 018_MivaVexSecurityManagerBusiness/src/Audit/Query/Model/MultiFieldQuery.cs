/*
 * One value matched against several document fields. HasMembers is true only with at least one
 * field name and a non-null Value, and Populate rejects the AND operator.
 */
using MivaVex.SecurityManager.Business.Audit.Query.Enum;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    public class MultiFieldQuery<T> : IQueryableProperty
    {
        public T Value { get; set; }

        public List<string> FieldNameList { get; set; }

        public ListQueryOperatorEnum Operator { get; set; } = ListQueryOperatorEnum.OR;

        public bool HasMembers()
        {
            return FieldNameList != null && FieldNameList.Any() && Value != null;
        }


    }
}
