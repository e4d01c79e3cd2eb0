/*
 * Pairs an integer option id with its value, which is always held as a string.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class Option
    {
        public int OptionID { get; set; }
        public string OptionValue { get; set; }
    }
}
