/*
 * Json.NET maps one page of the SharePoint REST items answer onto ListItemsResponse. The page
 * carries two items: one with most columns, and a folder-type row with few.
 */
using MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon;
using Newtonsoft.Json;
using Xunit;

namespace Security.Tests.SPO
{
    public class ListItemsResponseTests
    {
        // The web API's page of list items: the crawl follows odata.nextLink until it is missing,
        // and the optional BaseName and TabName columns land in their fields.
        [Fact]
        public void WebApiPage_GivesItemsAndNextLink()
        {
            const string page = @"{
  ""odata.nextLink"": ""https://contoso.sharepoint.com/sites/a/_api/web/lists('x')/items?%24skiptoken=Paged%3dTRUE%26p_ID%3d2"",
  ""value"": [
    { ""Id"": 1, ""ID"": 1, ""FileRef"": ""/sites/a/Shared Documents/a.docx"", ""FileLeafRef"": ""a.docx"", ""BaseName"": ""a"", ""HasUniqueRoleAssignments"": true,
      ""FileSystemObjectType"": 0, ""UniqueId"": ""7d4c5a4e-0a26-4e7b-a1d8-3c0a9d6c2f11"", ""Created"": ""2020-01-02T03:04:05Z"", ""Modified"": ""2021-01-02T03:04:05Z"" },
    { ""Id"": 2, ""ID"": 2, ""FileRef"": ""/sites/a/Shared Documents/f"", ""FileSystemObjectType"": 1, ""TabName"": ""t"" }
  ]
}";
            var response = JsonConvert.DeserializeObject<ListItemsResponse>(page);

            // The link is kept as sent, percent-encoding included, so the check matches the
            // encoded text.
            Assert.EndsWith("p_ID%3d2", response.NextLink);
            Assert.Equal(new[] { 1, 2 }, new[] { response.value[0].ID, response.value[1].ID });
            Assert.Equal("a", response.value[0].Field_BaseName);
            Assert.True(response.value[0].HasUniqueRoleAssignments);
            // The second item omits most columns; missing properties keep their defaults instead
            // of failing deserialization.
            Assert.Equal(1, response.value[1].FileSystemObjectType);
            Assert.Equal("t", response.value[1].Field_TabName);

            // A page with an empty value array still deserializes, and NextLink comes back null
            // rather than an empty string.
            Assert.Null(JsonConvert.DeserializeObject<ListItemsResponse>(@"{ ""value"": [] }").NextLink);
        }
    }
}
