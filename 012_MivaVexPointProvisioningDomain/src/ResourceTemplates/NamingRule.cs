/*
 * Value object for a prefix-and-suffix rule applied to names, also exposed as an ICreationRule
 * whose Type is always NamingRule. Instances come only from the three static factories, which
 * leave the missing part null.
 */
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates
{
    public class NamingRule: ValueObject, ICreationRule
    {
        public string Prefix { get; }
        public string Suffix { get; }

        private NamingRule(string prefix, string suffix)
        {
            Prefix = prefix;
            Suffix = suffix;
        }

        public static NamingRule Create(string prefix, string suffix)
        {
            return new NamingRule(prefix, suffix);
        }

        public static NamingRule CreateWithPrefix(string prefix)
        {
            return new NamingRule(prefix, null);
        }

        public static NamingRule CreateWithSuffix(string suffix)
        {
            return new NamingRule(null, suffix);
        }


        /// <summary>
        /// Both parts count for equality, and a null part compares as a value, so
        /// CreateWithPrefix("x") equals Create("x", null).
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Prefix;
            yield return Suffix;
        }

        public CreationRuleTypeEnum Type
        {
            get => CreationRuleTypeEnum.NamingRule;
        }
    }
}
