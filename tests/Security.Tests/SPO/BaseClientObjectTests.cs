using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Model;
using Xunit;

namespace Security.Tests.SPO
{
    public class BaseClientObjectTests
    {
        // An assignment whose member was not loaded fails the read outside the load process,
        // instead of being left out of a list taken as complete.
        [Fact]
        public void GetSPDocKitRoleAssignments_ThrowsWhenAMemberWasNotLoaded()
        {
            var assignments = new RoleAssignmentCollection(null, null);
            assignments.AddItem(new RoleAssignment(null, null) { PrincipalId = 3 });

            Assert.Throws<InvalidLoadProfileException>(() => BaseClientObject.getSPDocKitRoleAssignments(assignments, null, null));
        }
    }
}
