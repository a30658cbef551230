using Intel.SSR.Common.Paths;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Intel.SSR.Actions.Scan
{
    /// <summary>
    /// ModulesDBMaster reads the modules data base: one element a module, named by its dev id.
    /// </summary>
    public static class ModulesDBMaster
    {
        /// <summary>
        /// Path to the modules data base.
        /// </summary>
        public static String PathToXmlDB { get; set; } = Path.Combine(Paths.CurrentDirectory, "ModulsDB.xml");

        /// <summary>
        /// Returns the XML configuration's name of the board module with that board name; otherwise - empty.
        /// </summary>
        public static String GetTtkXmlFileName(String productName)
        {
            // The file is reloaded on every call, and the first module whose BoardName matches
            // exactly wins.
            foreach (XmlElement module in LoadRoot(PathToXmlDB).SelectNodes("*"))
            {
                if (module.GetAttribute("BoardName") == productName)
                    return module.GetAttribute("TtkXml");
            }
            // No match gives an empty string, not null; so does a matching module without a TtkXml
            // attribute.
            return String.Empty;
        }

        /// <summary>
        /// Returns the dev ids of the CPU modules.
        /// </summary>
        public static List<String> GetCPUHtypeDevId()
        {
            List<String> devIds = new List<String>();
            foreach (XmlElement module in LoadRoot(PathToXmlDB).SelectNodes("*"))
            {
                // Only an HType of exactly "CPU" counts, since the comparison is case-sensitive;
                // the element name is the dev id.
                if (module.GetAttribute("HType") == "CPU")
                    devIds.Add(module.Name);
            }
            return devIds;
        }

        /// <summary>
        /// Checks whether an element at the section path has the attribute with that value.
        /// </summary>
        public static bool IsSectionExists(String section, String value, String attribute)
        {
            // The section is an XPath relative to the root element.
            foreach (XmlElement element in LoadRoot(PathToXmlDB).SelectNodes(section))
            {
                if (element.GetAttribute(attribute) == value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the links of the CPU module that hold for the CPUID; a link with a cpuid attribute holds for that CPUID alone.
        /// </summary>
        public static List<LinkTo> GetLinkTo(String cpuDevID, String cpuId)
        {
            List<LinkTo> linkTo = new List<LinkTo>();
            // The indexer gives the first child element of that name, or null, so an unknown
            // cpuDevID throws a NullReferenceException here.
            foreach (XmlElement link in LoadRoot(PathToXmlDB)[cpuDevID].SelectNodes("LinkTo"))
            {
                if (!link.HasAttribute("cpuid") || link.GetAttribute("cpuid") == cpuId)
                    linkTo.Add(new LinkTo { DevID = link.GetAttribute("DevID") });
            }
            return linkTo;
        }

        /// <summary>
        /// Gives the dev ids in the order of the links; an empty list gives an empty array.
        /// </summary>
        public static String[] GetLinkToDevIDList(String cpuDevID, List<LinkTo> linkTo)
        {
            String[] devIds = new String[linkTo.Count];
            for (int i = 0; i < linkTo.Count; i++)
            {
                devIds[i] = linkTo[i].DevID;
            }
            return devIds;
        }

        /// <summary>
        /// Returns the board name of the module in the data base at that path; otherwise - null.
        /// </summary>
        public static String GetBoardName(String devId, String pathToXmlDB)
        {
            // A null dev id returns before the file is read.
            if (devId == null) return null;
            // The indexer gives null when the data base has no module of that name.
            XmlElement module = LoadRoot(pathToXmlDB)[devId];
            if (module == null) return null;
            return module.GetAttribute("BoardName");
        }

        /// <summary>
        /// The whole file is loaded on every call; a missing or malformed file throws from Load.
        /// </summary>
        private static XmlElement LoadRoot(String path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            return document.DocumentElement;
        }
    }
}
