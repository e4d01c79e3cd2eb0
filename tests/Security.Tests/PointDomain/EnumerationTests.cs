/*
 * Checks that a stored requirement type id maps back to its ApproverRequirementType through
 * Enumeration.FromValue, with value 3 giving ApprovedBySpecificPerson. It then checks that
 * DefaultApproverRequirementFactory, given that type and an "ApproverId" parameter of 9, builds a
 * requirement equal to one made directly.
 */
using System;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Domain.SeedWork;
using Xunit;

namespace Security.Tests.PointDomain
{
    public class EnumerationTests
    {
        [Fact]
        public void AStoredRequirementTypeIdBuildsItsRequirement()
        {
            var type = Enumeration.FromValue<ApproverRequirementType>(3);

            Assert.Equal(ApproverRequirementType.ApprovedBySpecificPerson, type);
            Assert.Equal(new SpecificPersonApproverRequirement(ApproverId.Of(9)),
                new DefaultApproverRequirementFactory().Create(type, new ApproverRequirementParam("ApproverId", 9L)));
            // Value 4 matches no defined requirement type and is expected to throw
            // InvalidOperationException instead of returning null.
            Assert.Throws<InvalidOperationException>(() => Enumeration.FromValue<ApproverRequirementType>(4));
        }
    }
}
