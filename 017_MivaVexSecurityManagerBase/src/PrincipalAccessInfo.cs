/*
 * Carries a principal's Id and Name as plain settable strings, set through the two-argument
 * constructor or directly.
 */
namespace MivaVex.SecurityManager.Base
{
    public class PrincipalAccessInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public PrincipalAccessInfo() { }

        public PrincipalAccessInfo(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
