using System.Linq;
using MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon;
using DeserializedListItem = MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon.CSOM.DeserializedListItem;
using Newtonsoft.Json;
using Xunit;

namespace Security.Tests.SPO
{
    public class DeserializedListItemTests
    {
        // An item of the client object protocol's answer: its role assignments come as
        // collections of _Child_Items_, read through the item's interface as principal ids and
        // role definition ids; an item sent without them has none.
        [Fact]
        public void CsomItem_GivesRoleAssignmentsFromChildItems()
        {
            const string item = @"{
  ""_ObjectType_"": ""SP.ListItem"", ""ID"": 7, ""HasUniqueRoleAssignments"": true, ""FileSystemObjectType"": 1,
  ""RoleAssignments"": { ""_ObjectType_"": ""SP.RoleAssignmentCollection"", ""_Child_Items_"": [
    { ""_ObjectType_"": ""SP.RoleAssignment"", ""PrincipalId"": 3,
      ""RoleDefinitionBindings"": { ""_Child_Items_"": [ { ""Id"": 1073741829 }, { ""Id"": 1073741826 } ] } },
    { ""_ObjectType_"": ""SP.RoleAssignment"", ""PrincipalId"": 11,
      ""RoleDefinitionBindings"": { ""_Child_Items_"": [ { ""Id"": 1073741827 } ] } }
  ] }
}";
            IDeserializedListItem parsed = JsonConvert.DeserializeObject<DeserializedListItem>(item);

            Assert.Equal(7, parsed.ID);
            var assignments = parsed.RoleAssignments.ToList();
            Assert.Equal(new[] { 3, 11 }, assignments.Select(a => a.PrincipalId));
            Assert.Equal(new[] { 1073741829, 1073741826 }, assignments[0].RoleDefinitionBindings.Select(b => b.Id));

            IDeserializedListItem bare = JsonConvert.DeserializeObject<DeserializedListItem>(@"{ ""ID"": 8 }");
            Assert.Null(bare.RoleAssignments);
        }
    }
}
