/*
 * Reads a title, a system version, a hardware version and a last build date from a configuration
 * node. There are two loaders: one takes an XmlDocument plus an XPath, the other takes an
 * XElement. Both parse the date with the shared FORMAT_DATE_TIME pattern and build the object
 * through the private constructor.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using CpTesterPlatform.CpCommon;


namespace CpTesterPlatform.CpApplication.Configure
{
    /// <summary>
    /// 각종 Logical System 정보를 Configure xml 에서 읽어온다.
    /// - System_version
    /// - Hardware version 
    /// </summary>
    public class CpSysInfoConfigure
    {
        public string Title { set; get; } = string.Empty;
        public string SystemVersion { set; get; } = string.Empty;
        public string HardwareVersion { set; get; } = string.Empty;

        /// <summary>
        /// Hides the backing field in the debugger, so only the LastBuildDate property is shown.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime m_LastBuildDate = new DateTime();
        public DateTime LastBuildDate
        {
            set { m_LastBuildDate = value; }
            get { return m_LastBuildDate; }
        }



        private CpSysInfoConfigure(string strTitle, string strSystemVersion, string strHardwareVersion, DateTime dtLastBuild)
        {
            Title = strTitle;
            SystemVersion = strSystemVersion;
            HardwareVersion = strHardwareVersion;

            LastBuildDate = dtLastBuild;
        }



        /// <summary>
        /// strConfigureNode is an XPath expression. If it matches no node, child is null and the
        /// indexer throws.
        /// </summary>
        public static CpSysInfoConfigure xmlLoadData(XmlDocument xmlDoc, string strConfigureNode)
        {
            XmlNode child = xmlDoc.SelectSingleNode(strConfigureNode);
            // The XmlNode indexer returns the first child element with that name, or null. A
            // missing element therefore throws on InnerText.
            string strTitle = child["Title"].InnerText;
            string strSystemVersion = child["SystemVersion"].InnerText;
            string strHardVersion = child["HardwareVersion"].InnerText;

            string strDate = child["LastBuildDate"].InnerText;
            // Exact-format parse using the current culture; text that does not match throws
            // FormatException.
            DateTime dtLastBuildDate = DateTime.ParseExact(strDate, ClsGlobalStringForGeneral.FORMAT_DATE_TIME, null);

            return new CpSysInfoConfigure(strTitle, strSystemVersion, strHardVersion, dtLastBuildDate);
        }

        /// <summary>
        /// Same fields as the XPath overload. XElement.Element returns null for a missing name, so
        /// .Value throws NullReferenceException.
        /// </summary>
        public static CpSysInfoConfigure xmlLoadData(XElement xelem)
        {
            var strTitle = xelem.Element("Title").Value;
            var strSystemVersion = xelem.Element("SystemVersion").Value;
            var strHardVersion = xelem.Element("HardwareVersion").Value;

            var strDate = xelem.Element("LastBuildDate").Value;
            DateTime dtLastBuildDate = DateTime.ParseExact(strDate, ClsGlobalStringForGeneral.FORMAT_DATE_TIME, null);

            return new CpSysInfoConfigure(strTitle, strSystemVersion, strHardVersion, dtLastBuildDate);
        }
    }

}
