/*
 * Wraps the outcome of a Graph credential check, where the absence of an exception means success.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public class GraphCredentialsValidationResult
    {
        /// <summary>
        /// Computed on each read, so setting Exception later flips Valid to false.
        /// </summary>
        public bool Valid => Exception == null;
        public Exception Exception { get; set; }

        public GraphCredentialsValidationResult()
        {

        }

        public GraphCredentialsValidationResult(Exception ex)
        {
            Exception = ex;
        }
    }
}
