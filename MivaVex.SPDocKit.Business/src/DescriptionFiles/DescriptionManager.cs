using System;
using System.IO;
using System.Xml.Serialization;

namespace MivaVex.SPDocKit.Business.DescriptionFiles
{
    /// <summary>
    /// Saves farm descriptions to description files (XML) and reads them back.
    /// </summary>
    public class DescriptionManager
    {
        private static readonly DescriptionManager _instance = new DescriptionManager();
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(FarmDescription));

        public static DescriptionManager Instance
        {
            get { return _instance; }
        }

        public void SaveDescriptionFile(FarmDescription description, SnapshotLocation location)
        {
            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }

            using (var stream = File.Create(location.Path))
            {
                _serializer.Serialize(stream, description);
            }
        }

        /// <summary>
        /// The description in the file; where it cannot be read, throws with throwOnError, else
        /// gives null.
        /// </summary>
        public FarmDescription GetFarmDescription(SnapshotLocation location, bool throwOnError)
        {
            try
            {
                using (var stream = File.OpenRead(location.Path))
                {
                    return (FarmDescription)_serializer.Deserialize(stream);
                }
            }
            catch (Exception) when (!throwOnError)
            {
                return null;
            }
        }
    }
}
