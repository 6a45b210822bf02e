/*
 * Makes sure the XML configuration file holds a full set of MetadataFileParser settings for three
 * parser kinds: text, Excel and mdb. Init first asks isCreateConfigFile whether the file is
 * usable. If it is not, createConfigFile writes default values for every setting. A file counts as
 * unusable when it is absent, when XmlConfig.Instance returns null for it, or when any expected
 * attribute is missing, and in the last two cases the file is deleted first.
 */
using System.IO;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class MetadataFileParserConfigInitCls
    {
        /// <summary>
        /// Each row is a section, element and attribute triple that must exist. Every row here must
        /// also be written by createConfigFile, or the check fails on every start and the file is
        /// rebuilt each time.
        /// </summary>
        private static string[,] arrayAttributes = new string[,] 
        {
               {"MetadataFileParser","textformatmetadatafilepaser","filter"},
               {"MetadataFileParser","textformatmetadatafilepaser","default"},
               {"MetadataFileParser","textformatmetadatafilepaser","assemblyname"},
               {"MetadataFileParser","textformatmetadatafilepaser","namespace"},
               {"MetadataFileParser","textformatmetadatafilepaser","classname"},

               {"MetadataFileParser","excelformatmetadatafilepaser","filter"},
               {"MetadataFileParser","excelformatmetadatafilepaser","default"},
               {"MetadataFileParser","excelformatmetadatafilepaser","assemblyname"},
               {"MetadataFileParser","excelformatmetadatafilepaser","namespace"},
               {"MetadataFileParser","excelformatmetadatafilepaser","classname"},

               {"MetadataFileParser","mdbformatmetadatafilepaser","filter"},
               {"MetadataFileParser","mdbformatmetadatafilepaser","default"},
               {"MetadataFileParser","mdbformatmetadatafilepaser","assemblyname"},
               {"MetadataFileParser","mdbformatmetadatafilepaser","namespace"},
               {"MetadataFileParser","mdbformatmetadatafilepaser","classname"}
        };
        /// <summary>
        /// Returns true when defaults must be written. Deleting the file removes all of its
        /// content, including settings outside these triples.
        /// </summary>
        private static bool isCreateConfigFile()
        {
            bool isCreate = false;
            if (File.Exists(SystemPathUtility.XmlConfigFilePath))
            {
                XmlConfig xmlConfig = XmlConfig.Instance(SystemPathUtility.XmlConfigFilePath);
                if (xmlConfig != null)
                {
                    // Stops at the first missing triple, so one missing attribute out of the
                    // fifteen is enough to discard the file.
                    for (int i = 0; i < arrayAttributes.GetLength(0); i++)
                    {
                        if (!xmlConfig.HasAttribute(arrayAttributes[i, 0], arrayAttributes[i, 1], arrayAttributes[i, 2]))
                        {
                            File.Delete(SystemPathUtility.XmlConfigFilePath);
                            isCreate = true;
                            break;
                        }
                    }
                }
                else
                {
                    // An existing file that XmlConfig cannot load is also treated as broken and
                    // removed before it is rebuilt.
                    File.Delete(SystemPathUtility.XmlConfigFilePath);
                    isCreate = true;
                }
            }
            else
            {
                // No file yet, so there is nothing to delete.
                isCreate = true;
            }
            return isCreate;
        }

        /// <summary>
        /// Entry point: checks the file, then writes defaults only when the check asks for it.
        /// </summary>
        public static void Init()
        {
            if (isCreateConfigFile())
            {
                createConfigFile();
            }
        }

        /// <summary>
        /// Writes the same fifteen triples listed in arrayAttributes, five per parser kind, with
        /// each kind marked default true.
        /// </summary>
        private static void createConfigFile()
        {
            XmlConfig xmlConfig = XmlConfig.Instance(SystemPathUtility.XmlConfigFilePath);
            // The filter value has a label and a pattern separated by a bar, and the pattern lists
            // the accepted extensions, here .mat and .txt.
            xmlConfig.WriteAttribute("MetadataFileParser", "textformatmetadatafilepaser", "filter", "元数据文件(.mat,.txt)|*.mat;*.txt");
            xmlConfig.WriteAttribute("MetadataFileParser", "textformatmetadatafilepaser", "default", "true");
            xmlConfig.WriteAttribute("MetadataFileParser", "textformatmetadatafilepaser", "assemblyname", "");
            xmlConfig.WriteAttribute("MetadataFileParser", "textformatmetadatafilepaser", "namespace", "");
            xmlConfig.WriteAttribute("MetadataFileParser", "textformatmetadatafilepaser", "classname", "");

            xmlConfig.WriteAttribute("MetadataFileParser", "excelformatmetadatafilepaser", "filter", "元数据文件(.xls)|*.xls");
            xmlConfig.WriteAttribute("MetadataFileParser", "excelformatmetadatafilepaser", "default", "true");
            xmlConfig.WriteAttribute("MetadataFileParser", "excelformatmetadatafilepaser", "assemblyname", "");
            xmlConfig.WriteAttribute("MetadataFileParser", "excelformatmetadatafilepaser", "namespace", "");
            xmlConfig.WriteAttribute("MetadataFileParser", "excelformatmetadatafilepaser", "classname", "");

            xmlConfig.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "filter", "元数据文件(.mdb)|*.mdb");
            xmlConfig.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "default", "true");
            xmlConfig.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "assemblyname", "");
            xmlConfig.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "namespace", "");
            xmlConfig.WriteAttribute("MetadataFileParser", "mdbformatmetadatafilepaser", "classname", "");
        }
    }
}
