/*
 * Maps the attributes of a map XML root element for XmlSerializer; every attribute, numbers
 * included, is kept as a string for the caller to parse.
 */
using System.Xml.Serialization;

	public class map
	{
        [XmlAttribute("version")]
        public string version;

        [XmlAttribute("orientation")]
        public string orientation;

        [XmlAttribute("width")]
        public string width;

        [XmlAttribute("height")]
        public string height;

        [XmlAttribute("tilewidth")]
        public string tilewidth;

        [XmlAttribute("tileheight")]
        public string tileheight;
    }
