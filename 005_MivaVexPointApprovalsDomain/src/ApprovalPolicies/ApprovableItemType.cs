/*
 * Wraps a string as a value object whose equality comes from that string alone; Of is the only way
 * to build one, since the constructor is private.
 */
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies {
    public class ApprovableItemType : ValueObject {
        public string Value { get; }
        
        private ApprovableItemType(string value) {
            Value = value;
        }

        public static ApprovableItemType Of(string value) {
            return new ApprovableItemType(value);
        }
        
        protected override IEnumerable<object> GetEqualityComponents() {
            yield return Value;
        }
    }
}
