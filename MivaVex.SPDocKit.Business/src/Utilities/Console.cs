namespace MivaVex.SPDocKit.Business.Utilities
{
    /// <summary>
    /// The programs' messages to their console window, one a line.
    /// </summary>
    public static class Console
    {
        public static void Write(string message)
        {
            System.Console.WriteLine(message);
        }
    }
}
