/*
 * XML shape of ModemConfig.xml: a root holding repeated ComPort elements, each with port, baud
 * rate, read timeout, SIM number and active flag.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zenvonex.COMM.Model
{
    public class ModemConfigs
    {
        [XmlElement("ComPort")]
        public List<ModemConfig> ComPort { get; set; } = new List<ModemConfig>();
    }

    public class ModemConfig
    {
        public bool IsActive { get; set; }
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public int ReadTimeout { get; set; }
        public string SimNumber { get; set; }
    }
}
