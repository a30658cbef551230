/*
 * Loads a PlatformObject by XML deserialization of the file at a path; the using block closes the
 * stream even when Deserialize throws.
 */
using Intel.SSR.Data.PlatformObject;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Intel.SSR.Services.ConfigManager
{
    /// <summary>
    /// Reads a platform configuration from an XML file.
    /// </summary>
    public class XmlConfigManager : IConfigManager
    {
        public PlatformObject Load(String path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (PlatformObject)new XmlSerializer(typeof(PlatformObject)).Deserialize(stream);
            }
        }
    }
}
