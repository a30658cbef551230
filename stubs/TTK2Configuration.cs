// Stand-in for the TTK2Configuration library of the SSR kit: the saved settings of the tools, here
// the latest detected platform, kept in TTK2Configuration.xml in the application's folder.
using Intel.SSR.Common.Paths;
using Intel.SSR.Data.PlatformObject;
using System;
using System.IO;
using System.Xml.Serialization;

namespace TTK2Configuration
{
    public class Configurations
    {
        public Platforms LatestPlatform { get; set; }

        public String BoardName { get; set; }

        public bool IsDefault { get; set; }

        public static String StaticPath
        {
            get { return Path.Combine(Paths.CurrentDirectory, "TTK2Configuration.xml"); }
        }

        /// <summary>
        /// Reads the saved configurations, or gives the defaults when none are saved.
        /// </summary>
        public static Configurations LoadConfigurations()
        {
            if (!File.Exists(StaticPath)) return new Configurations { IsDefault = true };
            using (FileStream stream = File.OpenRead(StaticPath))
            {
                return (Configurations)new XmlSerializer(typeof(Configurations)).Deserialize(stream);
            }
        }

        public static void SaveConfigurationsToFile(Configurations configurations)
        {
            using (FileStream stream = File.Create(StaticPath))
            {
                new XmlSerializer(typeof(Configurations)).Serialize(stream, configurations);
            }
        }
    }
}
