/*
 * Value object holding a version string, and it compares equal by that string alone. The
 * parameterless constructor stamps the executing assembly's version, while the string constructor
 * keeps a stored value as given.
 */
using System.Collections.Generic;
using System.Reflection;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates
{ 
    public class ApplicationVersion : ValueObject
    {

        public static string Current
        {
            // Read again on each access from the assembly that contains this code;
            // Version.ToString gives dotted parts such as 1.2.0.0.
            get => Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string Value
        {
            get;
        }

        public ApplicationVersion()
        {
            this.Value = Current;
        }

        public ApplicationVersion(string value)
        {
            this.Value = value;
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Value;
        }
    }
}
