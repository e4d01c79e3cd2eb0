using System;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    /// <summary>
    /// An operation, or a property of an operation, that an audit blob held and the management
    /// configuration does not know. Equal entries merge in a set.
    /// </summary>
    public class AuditBlobMissingProperty : IEquatable<AuditBlobMissingProperty>
    {
        public string OperationName { get; set; }

        public string PropertyName { get; set; }

        public string ReportType { get; set; }

        public bool IsUnknownOperation { get; set; }

        public bool IsUnknownProperty { get; set; }

        public bool Equals(AuditBlobMissingProperty other)
        {
            return other != null &&
                   string.Equals(OperationName, other.OperationName, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(PropertyName, other.PropertyName, StringComparison.OrdinalIgnoreCase) &&
                   ReportType == other.ReportType &&
                   IsUnknownOperation == other.IsUnknownOperation &&
                   IsUnknownProperty == other.IsUnknownProperty;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AuditBlobMissingProperty);
        }

        public override int GetHashCode()
        {
            return (OperationName?.ToLowerInvariant().GetHashCode() ?? 0) ^
                   (PropertyName?.ToLowerInvariant().GetHashCode() ?? 0) ^
                   (ReportType?.GetHashCode() ?? 0);
        }
    }
}
