/*
 * An envelope whose Result property receives every report's deserialized payload.
 */
namespace MivaVex.Point.Voyager
{
    public class VoyagerReport<T>
    {
        public T Result { get; set; }
    }
}
