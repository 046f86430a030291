/*
 * Maps a container-listing XML reply onto objects: the root's endpoint attribute, plus one
 * Container per entry under Containers, each with its name, modification time, entity tag and
 * lease fields as strings.
 */
using System;
using System.Xml.Serialization;

namespace Azure.StorageServices
{
    [Serializable]
    [XmlRoot("EnumerationResults")]
    public class ContainerResults
    {
        [XmlAttribute("ServiceEndpoint")]
        public string ServiceEndpoint;

        [XmlArray("Containers")]
        public Container[] Containers;
    }

    [Serializable]
    public class Container
    {
        public string Name;

        [XmlElement("Properties")]
        public ContainerProperties Properties;
    }

    [Serializable]
    public class ContainerProperties
    {
        /// <summary>
        /// The hyphenated element name cannot be a C# identifier, so it is bound through the
        /// attribute.
        /// </summary>
        [XmlElement("Last-Modified")]
        public string LastModified;

        public string Etag;

        public string LeaseStatus;

        public string LeaseState;
    }
}
