/*
 * Holds a numeric error code as a static int.
 */
namespace MivaVex.SecurityManager.Business.Exceptions.ExceptionCodes
{
    public static class ExceptionCodes
    {
        /// <summary>
        /// The unchecked cast keeps the hexadecimal bit pattern, which exceeds int.MaxValue, as a
        /// negative int.
        /// </summary>
        public static int SharepointServerExceptionNonExistantUser = unchecked((int) 0x80131600);
    }
}
