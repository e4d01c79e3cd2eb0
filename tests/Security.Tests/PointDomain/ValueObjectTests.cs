/*
 * Checks value equality of the domain's value objects through two xUnit member data sources.
 * EqualPairs gives two separately built objects of one type with equal components. UnequalPairs
 * gives objects that differ in one component or in type. The first theory requires Equals to hold
 * and the hash codes to match, while the second requires only that Equals is false.
 */
using System.Collections.Generic;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using MivaVex.Point.Provisioning.Domain.ValueObjects;
using Xunit;

namespace Security.Tests.PointDomain
{
    public class ValueObjectTests
    {
        /// <summary>
        /// The TemplateProperty pair holds two separate lists with the same item. These are
        /// expected to compare equal, so property equality must go by list contents, not by list
        /// reference.
        /// </summary>
        public static IEnumerable<object[]> EqualPairs() => new[]
        {
            new object[] { ApprovalRequestId.Of(1), ApprovalRequestId.Of(1) },
            new object[] { ApprovableItemId.Of("x"), ApprovableItemId.Of("x") },
            new object[] { new SpecificPersonApproverRequirement(ApproverId.Of(1)), new SpecificPersonApproverRequirement(ApproverId.Of(1)) },
            new object[] { ProvisionResourceApprovableItemType.Value, ProvisionResourceApprovableItemType.Value },
            new object[] { new TemplateProperty<List<string>>("owners", new List<string> { "a" }), new TemplateProperty<List<string>>("owners", new List<string> { "a" }) },
        };

        /// <summary>
        /// The ApproverId and RequesterId pair shares the number 1 and differs only in type. The
        /// privacy pair differs only in RequesterPermissionLevel. Both must still be unequal.
        /// </summary>
        public static IEnumerable<object[]> UnequalPairs() => new[]
        {
            new object[] { ApprovalRequestId.Of(1), ApprovalRequestId.Of(2) },
            new object[] { ApproverId.Of(1), RequesterId.Of(1) },
            new object[] { new SpecificPersonApproverRequirement(ApproverId.Of(1)), new ApproveByManagerRequirement(ApproverId.Of(1)) },
            new object[] { new TemplateProperty<bool>("privacy", true), new TemplateProperty<bool>("privacy", true, RequesterPermissionLevelEnum.Block) },
        };

        [Theory]
        [MemberData(nameof(EqualPairs))]
        public void ValuesOfOneTypeWithEqualComponentsAreEqual(object a, object b)
        {
            // NotSame makes sure each pair holds two instances, so Equals cannot pass through
            // reference identity alone.
            Assert.NotSame(a, b);
            Assert.True(a.Equals(b));
            // Equal values must also give equal hash codes, or they would be treated as different
            // keys in hashed collections.
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
        }

        [Theory]
        [MemberData(nameof(UnequalPairs))]
        public void ValuesDifferingInAComponentOrTypeAreNotEqual(object a, object b)
        {
            Assert.False(a.Equals(b));
        }
    }
}
