/*
 * Value object for one named template property, holding a typed value and the requester's
 * permission level over it. It is exposed untyped through ITemplateProperty so that bags can hold
 * it. Three constructors cover JSON loading, a default Update level and an explicit level.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties
{
    public class TemplateProperty<T> : ValueObject, ITemplateProperty
    {
        public string Name { get; set; }
        /// <summary>
        /// Boxes Value so that properties of different T can sit side by side in one bag.
        /// </summary>
        object ITemplateProperty.Value => Value;

        public T Value { get; }

        public RequesterPermissionLevelEnum RequesterPermissionLevel { get; }


        /// <summary>
        /// Used by Newtonsoft.Json. The value is converted to T and the level is cast from its stored
        /// integer; a value that cannot be converted to T throws.
        /// </summary>
        [JsonConstructor]
        public TemplateProperty(string name, object value, int requesterPermissionLevel)
        {
            // There are three cases. A value already of type T is kept; null gives default(T), for
            // example false for bool; anything else, such as a JArray for a List<string>, is
            // converted through JToken.
            Value = value is T typed ? typed : value == null ? default(T) : JToken.FromObject(value).ToObject<T>();
            Name = name;
            RequesterPermissionLevel = (RequesterPermissionLevelEnum)requesterPermissionLevel;
        }

        public TemplateProperty(string name, T value)
        {
            Value = value;
            Name = name;
            RequesterPermissionLevel = RequesterPermissionLevelEnum.Update;
        }

        public TemplateProperty(string name, T value, RequesterPermissionLevelEnum requesterPermissionLevel)
        {
            Value = value;
            Name = name;
            RequesterPermissionLevel = requesterPermissionLevel;
        }

        /// <summary>
        /// Collection values are flattened into their members, so two lists with the same items in
        /// the same order compare equal. Strings are IEnumerable too, so a string value contributes
        /// its characters.
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Name;
            yield return RequesterPermissionLevel;
            if (Value is IEnumerable enumerableValue)
            {
                foreach (var member in enumerableValue)
                {
                    yield return member;
                }
            }

            else
            {
                yield return Value;
            }
        }
    }
}
