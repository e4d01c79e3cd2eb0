/*
 * Base for approver requirements. Each subclass fixes a Type and stores its settings as named
 * parameters in a dictionary. Subclasses write through the protected indexer, which first calls
 * their checkValue to reject unsupported keys, and they read values back with a cast. Enumerating
 * a requirement yields its stored parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements
{
    /// <summary>
    /// A name and value pair. Two params are equal when both the name and the value match.
    /// </summary>
    public class ApproverRequirementParam : ValueObject
    {
        public string Name { get; }
        public object? Value { get; }

        public ApproverRequirementParam(string name, object? value)
        {
            Name = name;
            Value = value;
        }

        protected override IEnumerable<object?> GetEqualityComponents()
        {
            yield return Name;
            yield return Value;
        }
    }

    public abstract class ApproverRequirement : ValueObject, IEnumerable<ApproverRequirementParam>
    {
        /// <summary>
        /// Lookups ignore case, and writing a key again replaces the earlier parameter.
        /// </summary>
        private readonly Dictionary<string, ApproverRequirementParam> _params =
            new Dictionary<string, ApproverRequirementParam>(StringComparer.OrdinalIgnoreCase);

        public abstract ApproverRequirementType Type { get; }

        protected abstract void checkValue(string key, object value);

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Type;
            foreach (var param in _params)
            {
                yield return param;
            }
        }

        protected object this[string key]
        {
            get
            {
                // A missing key yields null rather than throwing.
                _params.TryGetValue(key, out var param);

                return param?.Value;
            }

            set
            {
                // Validation runs before the write, so a rejected key leaves the dictionary
                // unchanged.
                checkValue(key, value);
                _params[key] = new ApproverRequirementParam(key, value);
            }
        }

        public IEnumerator<ApproverRequirementParam> GetEnumerator()
        {
            return _params.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _params.Values.GetEnumerator();
        }
    }
}
