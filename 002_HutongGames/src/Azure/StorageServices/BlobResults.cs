/*
 * Maps a blob-listing XML reply onto objects: XmlSerializer reads the root's endpoint and
 * container attributes, and reads each Blob element under Blobs into a Blob with its name and
 * properties.
 */
using System;
using System.Xml.Serialization;

namespace Azure.StorageServices
{
    [Serializable]
    [XmlRoot("EnumerationResults")]
    public class BlobResults
    {
        [XmlAttribute("ServiceEndpoint")]
        public string ServiceEndpoint;

        [XmlAttribute("ContainerName")]
        public string ContainerName;

        [XmlArray("Blobs")]
        public Blob[] Blobs;
    }

    [Serializable]
    public class Blob
    {
        public string Name;

        [XmlElement("Properties")]
        public BlobProperties Properties;
    }
}
