/*
 * Holds a principal's department, job title and optional manager id, with two separate Principal
 * navigations named Principal and Principal1.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class Principals_Job
    {
        public int Id { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public Nullable<int> ManagerId { get; set; }

        public virtual Principal Principal { get; set; }
        public virtual Principal Principal1 { get; set; }
    }
}
