/*
 * Holds a single string in the property Name.
 */
namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class SingleStringValue
    {
        public string Name { get; set; }
    }
}
