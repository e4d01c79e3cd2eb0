namespace MivaVex.SecurityManager.Business.Audit.Query.Model
{
    /// <summary>
    /// Model used for having a Start and End property for search queries. i.e. range of time interested, range of grades or anything that needs a lower and upper limit.
    /// </summary>
    public class QueryableRange<T>
    {

        /// <summary>
        /// Lower value the search needs to have
        /// </summary>
        public T From { get; set; }

        /// <summary>
        /// Upper value the search needs to have
        /// </summary>
        public T To { get; set; }
    }
}
