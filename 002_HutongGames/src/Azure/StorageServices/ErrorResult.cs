/*
 * Deserializes a storage error reply from its Error root into the error code, the message and any
 * authentication detail text.
 */
using System;
using System.Xml.Serialization;

namespace Azure.StorageServices
{
    [Serializable]
    [XmlRoot("Error")]
    public class ErrorResult
    {
        public string Code;

        public string Message;

        public string AuthenticationErrorDetail;
    }
}
