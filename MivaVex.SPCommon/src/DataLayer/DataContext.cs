namespace MivaVex.SPCommon.DataLayer
{
    public class DataContext
    {
        /// <summary>
        /// Seconds each command of the unit of work may take; null takes the default 30.
        /// </summary>
        public int? CommandTimeout { get; set; }
    }
}
