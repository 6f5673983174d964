/*
 * Reads and rewrites the listener ports of a Glassfish domain, shows them as editable properties,
 * and lists the deployed applications through the admin interface. Init must run first: it finds
 * the install root in the registry, then loads the admin port and the two HTTP ports from
 * domain1's domain.xml. Values shown by AddProperties come back through SaveProperties, which
 * updates the fields and rewrites domain.xml only when a value has changed. Each application
 * listing opens a fresh GlassfishInterface to localhost, using the admin port and the admin
 * account taken from the service entry.
 */
using BxServiceLib.Base;
using BxServiceLib.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GarlaVik.Modules.Glassfish
{
    public class GlassfishConfigurationModule : ConfigurationModuleBase
    {
        /// <summary>
        /// Key under HKEY_LOCAL_MACHINE whose Directory value holds the install root; DIR_GLASSFISH
        /// is appended to that root.
        /// </summary>
        private const string KEYPATH = @"SOFTWARE\BXTC";
        private const string KEY_DIRECTORY = "Directory";
        private const string DIR_GLASSFISH = "glassfish3";
        protected int myPublicPort;
        protected int myPublicPort2;
        protected string myGlassfishDirectory;
        /// <summary>
        /// Zero means LoadPorts has not run, or domain.xml had no admin-listener port; in either
        /// case NewGlassfishInterface refuses to connect.
        /// </summary>
        protected int myAdminPort = 0;
        protected string myAdminUser;
        protected string myAdminPassword;

        protected const string PROPNAME_ADMINPORT = "Admin Port";
        protected const string PROPNAME_HTTPPORT1 = "Web Port";
        protected const string PROPNAME_HTTPPORT2 = "Web Port 2";
        public const string PARAM_ADMINUSER = "ADMINUSER";
        public const string PARAM_ADMINPASSWORD = "ADMINPASSWORD";

        /// <summary>
        /// The admin account comes from the service's parameters; without them the domain's
        /// default account is used.
        /// </summary>
        public GlassfishConfigurationModule(ServiceEntry se)
        {
            myAdminUser = se.GetParameter(PARAM_ADMINUSER) ?? "admin";
            myAdminPassword = se.GetParameter(PARAM_ADMINPASSWORD) ?? "admin";
        }

        public override void Init()
        {
            // The directory must be known before LoadPorts can build the domain.xml path from it.
            base.Init();
            this.ReadGlassfishDirectory();
            LoadPorts();
        }

        public GlassfishInterface NewGlassfishInterface()
        {
            if (myAdminPort == 0) throw new Exception("No admin port/not initialized yet");
            // Only the first HTTP port is passed on; myPublicPort2 plays no part in connections.
            return new GlassfishInterface("localhost", this.myAdminPort, this.myPublicPort, myAdminUser, myAdminPassword);
        }


        public List<String> ListApplications()
        {
            return NewGlassfishInterface().ListApplications();
        }

        public void ReadGlassfishDirectory()
        {
            Microsoft.Win32.RegistryKey subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(KEYPATH);
            string glassfishRoot = (string)subkey.GetValue(KEY_DIRECTORY);
            subkey.Close();
            myGlassfishDirectory = Path.Combine(glassfishRoot, DIR_GLASSFISH);
        }

        protected int ReadListenerPort(XmlDocument doc, string protocol)
        {
            // Matches the first network-listener anywhere in the document whose protocol attribute
            // equals the given name.
            XmlNode node = doc.SelectSingleNode("//network-listeners/network-listener[@protocol='" + protocol +"']");
            if ((node == null) || (node.Attributes["port"] == null)) return 0;
            string val = node.Attributes["port"].Value;
            // A port value that is not a plain integer makes int.Parse throw, and that exception
            // escapes through LoadPorts and Init.
            return int.Parse(val);
        }

        protected void WriteListenerPort(XmlDocument doc, string protocol, int newPort)
        {
            XmlNode node = doc.SelectSingleNode("//network-listeners/network-listener[@protocol='" + protocol + "']");
            // When the listener or its port attribute is missing, nothing is written, so that port
            // is not saved to the file.
            if ((node == null) || (node.Attributes["port"] == null)) return;
            node.Attributes["port"].Value = newPort.ToString();
        }

        public void LoadPorts()
        {
            // Only domain1 is read, at glassfish\domains\domain1\config\domain.xml under the
            // install directory.
            string cfgxml = Path.Combine(myGlassfishDirectory, "glassfish\\domains\\domain1\\config\\domain.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(cfgxml);
            myAdminPort = ReadListenerPort(doc, "admin-listener");
            myPublicPort = ReadListenerPort(doc, "http-listener-1");
            myPublicPort2 = ReadListenerPort(doc, "http-listener-2");
        }

        public void SavePorts()
        {
            string cfgxml = Path.Combine(myGlassfishDirectory, "glassfish\\domains\\domain1\\config\\domain.xml");
            // The file is reloaded from disk so that every setting other than the three port
            // attributes is kept as it is when saved.
            XmlDocument doc = new XmlDocument();
            doc.Load(cfgxml);
            WriteListenerPort(doc, "admin-listener", myAdminPort);
            WriteListenerPort(doc, "http-listener-1", myPublicPort);
            WriteListenerPort(doc, "http-listener-2", myPublicPort2);
            doc.Save(cfgxml);
        }


        public override void SaveProperties(CustomClass properties)
        {
            // For example, if Admin Port comes back as 4849 while the field holds 4848, the field
            // is updated and SavePorts rewrites all three ports; if no value differs, the file is
            // left untouched.
            bool changed = false;
            for (int i = 0; i < properties.Count; i++)
            {
                CustomProperty p = properties[i];
                switch (p.Name)
                {
                    case PROPNAME_ADMINPORT:
                        // The cast expects a boxed int, which matches the typeof(int) that
                        // AddProperties declares.
                        if (myAdminPort != (int)p.Value)
                        {
                            myAdminPort = (int)p.Value;
                            changed = true;
                        }
                        break;
                    case PROPNAME_HTTPPORT1:
                        if (myPublicPort != (int)p.Value)
                        {
                            myPublicPort = (int)p.Value;
                            changed = true;
                        }
                        break;
                    case PROPNAME_HTTPPORT2:
                        if (myPublicPort2 != (int)p.Value)
                        {
                            myPublicPort2 = (int)p.Value;
                            changed = true;
                        }
                        break;
                }
            }
            if (changed)
            {
                SavePorts();
            }
        }

        public override void AddProperties(CustomClass properties)
        {
            // The property name and the last argument are the same constant, and SaveProperties
            // matches on that name.
            properties.Add(new CustomProperty("Custom", PROPNAME_ADMINPORT, "HTTP port of administration page", myAdminPort, typeof(int), false, true, PROPNAME_ADMINPORT));
            properties.Add(new CustomProperty("Custom", PROPNAME_HTTPPORT1, null, myPublicPort, typeof(int), false, true, PROPNAME_HTTPPORT1));
            properties.Add(new CustomProperty("Custom", PROPNAME_HTTPPORT2, null, myPublicPort2, typeof(int), false, true, PROPNAME_HTTPPORT2));
        }

        /// <summary>
        /// Each call connects again, so it throws if Init has not loaded the admin port or the
        /// server cannot be reached.
        /// </summary>
        internal List<string> ListApplicationsWithVersions()
        {
            return NewGlassfishInterface().ListApplicationsWithVersions();
        }
    }
}
