/*
 * Holds the loaded application configuration: system info, application info and a list of station
 * configurations. xmlLoadData builds it from an XML root. It reads the SystemInfo and
 * ApplicationInfo children, turns each child of StationConfigure into a station, and passes all
 * three to the constructor. xmlSaveData writes a separate XML file through the shared exception
 * wrapper.
 */
using System.Collections.Generic;

using CpTesterPlatform.CpApplication.CpApplicationIntrf;

using CpTesterPlatform.CpCommon;
using System.Xml.Linq;

using System.Xml;
using static CpCommon.ExceptionHandler;

namespace CpTesterPlatform.CpApplication.Configure
{
    public class CpAppConfigure
    {
        public CpSysInfoConfigure SystemInfoConfigure { get; set; } = null;
        public CpAppInfoConfigure AppConfigure { get; set; } = null;
        public List<CpStnConfigure> StationConfigure { get; set; } = null;
        public CpAppConfigure(CpSysInfoConfigure cnfSystemInfo, CpAppInfoConfigure cnfAppInfo, List<CpStnConfigure> stations)
        {
            SystemInfoConfigure = cnfSystemInfo;
            AppConfigure = cnfAppInfo;
            StationConfigure = stations;
        }

        /// <summary>
        /// Reports success without inspecting any of the held configuration.
        /// </summary>
        public bool checkResources()
        {
            return true;
        }

        public static CpAppConfigure xmlLoadData(XElement xelemAppRoot)
        {
            var cnfSystemInfo = CpSysInfoConfigure.xmlLoadData(xelemAppRoot.Element("SystemInfo"));
            var cnfAppInfo    = CpAppInfoConfigure.xmlLoadData(xelemAppRoot.Element("ApplicationInfo"));

            List<CpStnConfigure> stations = new List<CpStnConfigure>();
            // Every child element of StationConfigure becomes one station, in document order; if
            // StationConfigure is absent, Element returns null and the loop throws.
            foreach (var stn in xelemAppRoot.Element("StationConfigure").Elements())
                stations.Add(CpStnConfigure.XmlLoadData(stn));

            return new CpAppConfigure(cnfSystemInfo, cnfAppInfo, stations);
        }

        public void xmlSaveData()
        {
            TryAction(() =>
            {
                // Builds a document whose ROOT element holds one empty ApplicationConfigure
                // element, then writes it indented to the fixed configuration file name, replacing
                // that file's content.
                XmlDocument xdoc = new XmlDocument();
                XmlNode node = xdoc.CreateElement("ROOT");
                xdoc.AppendChild(node);
                XmlNode nodeMain = xdoc.CreateNode("element", "ApplicationConfigure", "");
                node.AppendChild(nodeMain);

                var settings = new XmlWriterSettings();
                settings.Indent = true;
                using (var writer = XmlWriter.Create(ClsGlobalStringForGeneral.FILE_SYSTEM_CONFIGUE_NAME, settings))
                {
                    xdoc.Save(writer);
                }
            });
        }
    }
}
