/*
 * Describes the item under approval as a value object: two items are equal only when type,
 * identifier and name all match. The identifier wraps any object, so its equality rests on
 * TypedIdValueBase and the wrapped value's own Equals.
 */
using System.Collections.Generic;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests {
    public class ApprovableItem : ValueObject {
        public ApprovableItemType Type { get; }
        public ApprovableItemId Identifier { get; }
        public string Name { get; }

        public ApprovableItem(ApprovableItemType type, ApprovableItemId identifier, string name) {
            Type = type;
            Identifier = identifier;
            Name = name;
        }

        protected override IEnumerable<object> GetEqualityComponents() {
            yield return Type;
            yield return Identifier;
            yield return Name;
        }
    }

    /// <summary>
    /// Accepts an identifier of any type; Of is the only way to create one.
    /// </summary>
    public class ApprovableItemId : TypedIdValueBase<object> {
        private ApprovableItemId(object identifier) : base(identifier) {
        }

        public static ApprovableItemId Of(object identifier) {
            return new ApprovableItemId(identifier);
        }
    }
}
