/*
 * Converts objects to and from XML text with System.Xml.Serialization.XmlSerializer, mapping null
 * or empty input to an empty string or default(T), and wrapping any failure in an Exception whose
 * InnerException holds the cause.
 */
using System;
using System.IO;
using System.Xml;

namespace GarneRel.Core.Utilities
{
    public class XmlSerializer
    {
        public static string Serialize<T>(T value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            try
            {
                var xmlserializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                // The StringWriter reports UTF-16, so the XML declaration written by XmlWriter
                // names that encoding rather than whatever encoding is later used to store the
                // text.
                var stringWriter = new StringWriter();
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    xmlserializer.Serialize(writer, value);
                    return stringWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred", ex);
            }
        }

        public static T Deserialize<T>(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }

            try
            {
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                using (var reader = new StringReader(xml))
                using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    return (T)xmlSerializer.Deserialize(xmlReader);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred", ex);
            }
        }
    }
}
