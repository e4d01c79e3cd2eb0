/*
 * Holds an error's type, title, optional numeric status and detail text as settable properties.
 */
using System;

namespace MivaVex.Point.Voyager.Dtos
{
    internal class ProblemDetails
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public int? Status { get; set; }
        public string Detail { get; set; }
    }
}
