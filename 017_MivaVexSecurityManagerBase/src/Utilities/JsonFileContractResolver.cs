/*
 * Json.NET contract resolver that keeps camel-case property names and stops serialization of any
 * member marked with JsonFileIgnoreAttribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Linq;
using System.Reflection;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public class JsonFileContractResolver : CamelCasePropertyNamesContractResolver
    {

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            if (member.CustomAttributes.Any(x => x.AttributeType == typeof(JsonFileIgnoreAttribute)))
            {
                // The property stays in the contract, so reading JSON into it still works; only
                // writing is suppressed.
                property.ShouldSerialize = _ => false;
            }

            return property;
        }
    }
}
