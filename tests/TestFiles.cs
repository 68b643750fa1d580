/*
 * Gives tests files on disk and captured console text: each temp folder is new, and the shipped
 * configuration is loaded, edited in memory and saved as a copy there.
 */
using System;
using System.IO;
using System.Xml.Linq;
using CpTesterPlatform.CpCommon;

namespace CpApplication.Tests
{
    /// <summary> Temp folders and configuration files that the tests write. </summary>
    static class TestFiles
    {
        public static readonly string ShippedConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ClsGlobalStringForGeneral.FILE_SYSTEM_CONFIGUE_NAME);

        public static string TempDir()
        {
            // The GUID in "N" form (32 hex digits, no dashes) names the folder, so separate calls
            // get separate folders.
            string strDir = Path.Combine(Path.GetTempPath(), "CpTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            return strDir;
        }

        /// <summary> The shipped configuration, changed by edit, written to a temp file. </summary>
        public static string Config(Action<XElement> edit)
        {
            XDocument xDoc = XDocument.Load(ShippedConfig);
            // The edit sees only the ApplicationConfigure child of the root, but the whole
            // document is saved.
            edit(xDoc.Root.Element("ApplicationConfigure"));
            string strPath = Path.Combine(TempDir(), "config.xml");
            xDoc.Save(strPath);
            return strPath;
        }

        public static string CaptureConsole(Action action)
        {
            var oldOut = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            // Console.Out is restored even when the action throws, though the exception then
            // propagates and nothing is returned.
            try { action(); }
            finally { Console.SetOut(oldOut); }
            return writer.ToString();
        }
    }
}
