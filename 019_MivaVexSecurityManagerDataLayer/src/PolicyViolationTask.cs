/*
 * Joins a policy violation to a task and records when it was requested, when it is due and its
 * step, with a navigation to each side.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PolicyViolationTask
    {
        public int PolicyViolationId { get; set; }
        public int TaskId { get; set; }
        public DateTime RequestedOn { get; set; }
        public DateTime DueDate { get; set; }
        public short Step { get; set; }

        public virtual PointTask Task { get; set; }
        public virtual PolicyViolation PolicyViolation { get; set; }
    }
}
