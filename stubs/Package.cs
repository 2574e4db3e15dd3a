// Stands in for the DTM framework's package types (uFdiDtm), which no registry serves: only what PrideRen.Ui uses.
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using uFdiDtm.DataContracts;
using uFdiDtm.DataContracts.PackageInstanceManagement;

namespace uFdiDtm.Common
{
    /// <summary>
    /// Plain property bags for catalog and instance data, plus a helper that writes a value to
    /// DataContract XML text and reads it back, turning serializer or XML errors into null.
    /// </summary>
    public enum eLicenseType
    {
        Trial,
        Licensed
    }

    public class PackageInfo
    {
        public CatalogItem CatalogItem { get; set; }
        public PackageInstanceInfo InstanceInfo { get; set; }
    }
}

namespace uFdiDtm.DataContracts
{
    public class CatalogItem
    {
        public string PackageId { get; set; }
        public string ManufacturerName { get; set; }
        public string Version { get; set; }
        public string DeviceName { get; set; }

        public string GetDeviceName()
        {
            return DeviceName;
        }
    }
}

namespace uFdiDtm.DataContracts.PackageInstanceManagement
{
    public class PackageInstanceInfo
    {
        public uFdiDtm.Common.eLicenseType LicenseType { get; set; }
    }
}

namespace uFdiDtm.Common.Utility
{
    /// <summary>
    /// Reads and writes T as the XML of System.Runtime.Serialization's DataContractSerializer.
    /// </summary>
    public static class DataContractSerializer<T> where T : class
    {
        public static string Serialize(T value)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                new System.Runtime.Serialization.DataContractSerializer(typeof(T)).WriteObject(writer, value);
            }
            return text.ToString();
        }

        /// <summary>
        /// Gives null for text that is not such XML.
        /// </summary>
        public static T Deserialize(string xml)
        {
            try
            {
                using (var reader = XmlReader.Create(new StringReader(xml)))
                {
                    return (T)new System.Runtime.Serialization.DataContractSerializer(typeof(T)).ReadObject(reader);
                }
            }
            catch (SerializationException)
            {
                return null;
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
