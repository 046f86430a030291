/*
 * Models the remote-settings XML document as a list of RSKey entries, read and written with
 * XmlSerializer. Save creates or overwrites the file. Load and LoadFromText parse with DTDs
 * ignored and no external resolver.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;


[XmlRoot("FoodLettersCollection")]

public class RSData
{
    /// <summary>
    /// Each entry is an RSData element inside an RSData wrapper under the class's XmlRoot name, so
    /// a file must use these exact element names to load.
    /// </summary>
    [XmlArray("RSData")]
    [XmlArrayItem("RSData")]
    public List<RSKey> RSKeys;

    public void Save(string path)
    {
        var serializer = new XmlSerializer(typeof(RSData));
        using (var stream = new FileStream(path, FileMode.Create))
        {
            serializer.Serialize(stream, this);
        }
    }

    public static RSData Load(string path)
    {
        var serializer = new XmlSerializer(typeof(RSData));
        using (var stream = new FileStream(path, FileMode.Open))
        using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
        {
            return serializer.Deserialize(reader) as RSData;
        }
    }

    public static RSData LoadFromText(string text)
    {
        var serializer = new XmlSerializer(typeof(RSData));
        using (var reader = XmlReader.Create(new StringReader(text), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
        {
            return serializer.Deserialize(reader) as RSData;
        }
    }
}

public class RSKey
{
    /// <summary>
    /// Only Key is an XML attribute; the other fields are child elements, and readers compare
    /// Enable and Type as plain text.
    /// </summary>
    [XmlAttribute("KEY")]
    public string Key;
    public string Name;
    public string Type;
    public string Value;
    public string Enable;
    public bool DonwloadOnlyFirstLounch;

    public Categories category;
    public enum Categories
    {
        Default,
        InApp,
        CrossPromotion,
        RateUs,
        Ads
    }

    public Platform platform;
    public enum Platform
    {
        Universal,
        Android,
        IOS
    }
}
