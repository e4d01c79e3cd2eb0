/*
 * Camel-cases JSON property names and hides any property that carries ExportOnlyColumnDefinition
 * or JsonIgnoreAttribute. A TypeScriptIgnoreAttribute whose ShouldSerialize is true overrides this
 * and keeps the property.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Application.Owin
{
    public class CustomMivaVexPointContractResolver : CamelCasePropertyNamesContractResolver
    {
        private static readonly List<Type> _ignorableAttributes = new List<Type>() { typeof(ExportOnlyColumnDefinition), typeof(JsonIgnoreAttribute) };

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            // Contains compares exact attribute types, so subclasses of the two listed attributes
            // are not caught here.
            bool shouldIgnore = member.CustomAttributes.Any(c => _ignorableAttributes.Contains(c.AttributeType));

            var attribute = member.GetCustomAttribute<TypeScriptIgnoreAttribute>();
            if (attribute != null && attribute.ShouldSerialize)
            {
                shouldIgnore = false;
            }

            // Both Ignored and the ShouldSerialize predicate are set from the same value, so they
            // agree for every object serialized.
            property.Ignored = shouldIgnore;
            property.ShouldSerialize = new Predicate<object>((obj) => { return !shouldIgnore; });

            return property;
        }
    }
}
