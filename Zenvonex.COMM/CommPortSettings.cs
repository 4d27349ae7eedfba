/*
 * Reads the modem list from ModemConfig.xml in the program's base directory by XML
 * deserialisation; a missing or malformed file throws out of GetModemConfig.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Zenvonex.COMM.Model;

namespace Zenvonex.COMM
{
    public class CommPortSettings
    {
        /// <summary>The modems listed in ModemConfig.xml beside the program.</summary>
        public static ModemConfigs GetModemConfig()
        {
            using (FileStream stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ModemConfig.xml")))
            {
                return (ModemConfigs)new XmlSerializer(typeof(ModemConfigs)).Deserialize(stream);
            }
        }
    }
}
