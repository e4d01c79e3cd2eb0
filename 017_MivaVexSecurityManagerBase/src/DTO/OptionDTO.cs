/*
 * An option as an integer id with a string value.
 */
namespace MivaVex.SecurityManager.Base.DTO
{
    public class OptionDTO
    {
        public int OptionID { get; set; }

        public string OptionValue { get; set; }
    }
}
