namespace GarlaVik.Modules.BxServiceBroker
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using BxServiceBrokerInterface;
    using BxServiceLib.Base;
    using ParEntry = BxServiceLib.Base.RESTLib.ParEntry;

    /// <summary>
    /// Lists, installs and removes the broker's modules through the admin web API of the running
    /// broker service on its admin port.
    /// </summary>
    public class BxServiceBrokerConfigurationModule : ConfigurationModuleBase
    {
        public int AdminPort;

        protected string ModulesURL => "http://localhost:" + AdminPort + "/admin/api/modules";

        /// <summary>
        /// One entry per loaded module: its file name and what the broker reports of it.
        /// </summary>
        public List<KeyValuePair<string, AppInfo>> ListApplicationsWithVersions()
        {
            var xml = new XmlDocument();
            xml.LoadXml(RESTLib.HttpGet(ModulesURL, false, null, null));
            var result = new List<KeyValuePair<string, AppInfo>>();
            foreach (XmlElement module in xml.SelectNodes("/modules/module"))
            {
                var info = new AppInfo() { AppName = module.GetAttribute("name"), Version = module.GetAttribute("version"), Status = module.GetAttribute("status") == "true" };
                result.Add(new KeyValuePair<string, AppInfo>(module.GetAttribute("file"), info));
            }
            return result;
        }

        /// <summary>
        /// Sends a .bxp package file to the broker.
        /// </summary>
        public void InstallModulePackage(string packageFile)
        {
            var par = new List<ParEntry>();
            par.Add(new ParEntry("name", Path.GetFileName(packageFile)));
            par.Add(new ParEntry("package", Convert.ToBase64String(File.ReadAllBytes(packageFile))));
            RESTLib.HttpPost(ModulesURL + "/install", par, false, null, null);
        }

        public void RemoveModulePackage(string moduleName)
        {
            var par = new List<ParEntry>();
            par.Add(new ParEntry("name", moduleName));
            RESTLib.HttpPost(ModulesURL + "/remove", par, false, null, null);
        }
    }
}
