// Stand-in for the broker service's admin web API (http://localhost:PORT/admin), which lists,
// installs and removes the broker's module packages.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace BrokerAdminStandIn
{
    public static class Program
    {
        private const string ADMIN_MODULE = "BxServiceBroker.Admin.WebAPI";
        private static string myPackagesDir;
        private static string myConfigFile;

        // Usage: BrokerAdminStandIn.exe PORT PACKAGES_DIR [CONFIG_FILE]
        public static void Main(string[] args)
        {
            myPackagesDir = args[1];
            myConfigFile = args.Length > 2 ? args[2] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BXTC", "BxServiceConfig.xml");
            Directory.CreateDirectory(myPackagesDir);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + args[0] + "/");
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status = 200;
                string type = "text/plain", reply;
                try
                {
                    reply = Handle(context.Request, ref status, ref type);
                }
                catch (Exception ex)
                {
                    status = 500;
                    reply = ex.Message;
                }
                // Mono answers a bodyless POST itself (411) and closes the response.
                try
                {
                    byte[] data = Encoding.UTF8.GetBytes(reply);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = type + "; charset=utf-8";
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                }
                catch (ObjectDisposedException) { }
            }
        }

        private static string Handle(HttpListenerRequest request, ref int status, ref string type)
        {
            string form = "";
            if (request.HttpMethod == "POST")
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    form = reader.ReadToEnd();
            var fields = HttpUtility.ParseQueryString(form);
            string name = fields["name"];
            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "GET /admin/api/modules":
                    var doc = new XmlDocument();
                    XmlElement root = doc.CreateElement("modules");
                    doc.AppendChild(root);
                    foreach (string[] m in ListModules())
                    {
                        XmlElement e = doc.CreateElement("module");
                        e.SetAttribute("file", m[2]);
                        e.SetAttribute("name", m[1]);
                        e.SetAttribute("version", m[3]);
                        e.SetAttribute("status", m[4]);
                        root.AppendChild(e);
                    }
                    type = "application/xml";
                    return doc.OuterXml;
                case "GET /admin":
                    var html = new StringBuilder("<html><body><h1>Broker modules</h1><table border=\"1\"><tr><th>Name</th><th>Version</th><th>Status</th></tr>");
                    foreach (string[] m in ListModules())
                        html.Append("<tr><td>" + HttpUtility.HtmlEncode(m[1]) + "</td><td>" + HttpUtility.HtmlEncode(m[3]) + "</td><td>" + m[4] + "</td></tr>");
                    type = "text/html";
                    return html.Append("</table></body></html>").ToString();
                case "POST /admin/api/modules/install":
                    string[] package = null;
                    byte[] bytes = null;
                    try
                    {
                        bytes = Convert.FromBase64String(fields["package"]);
                        package = ReadPackage(new MemoryStream(bytes));
                    }
                    catch (Exception) { }
                    if (package == null || string.IsNullOrEmpty(package[1]))
                    {
                        status = 400;
                        return "Not a module package: " + name;
                    }
                    File.WriteAllBytes(Path.Combine(myPackagesDir, package[1] + ".bxp"), bytes);
                    WriteModulesParameter();
                    return "OK";
                case "POST /admin/api/modules/remove":
                    foreach (string[] m in ListModules())
                    {
                        if (m[0] != null && m[1] == name)
                        {
                            File.Delete(m[0]);
                            WriteModulesParameter();
                            return "OK";
                        }
                    }
                    status = 404;
                    return "Module not installed: " + name;
            }
            status = 404;
            return "Not found";
        }

        // Each is { package path, name, file, version, status }; the admin module's path is null.
        private static List<string[]> ListModules()
        {
            var list = new List<string[]>();
            list.Add(new[] { null, ADMIN_MODULE, ADMIN_MODULE + ".dll", typeof(Program).Assembly.GetName().Version.ToString(), "true" });
            string[] files = Directory.GetFiles(myPackagesDir, "*.bxp");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string path in files)
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    string[] m = ReadPackage(stream);
                    m[0] = path;
                    list.Add(m);
                }
            }
            return list;
        }

        // { null, name, file, version, status }, or null when the zip has no package.xml.
        private static string[] ReadPackage(Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                ZipArchiveEntry entry = zip.GetEntry("package.xml");
                if (entry == null) return null;
                var doc = new XmlDocument();
                using (Stream s = entry.Open())
                    doc.Load(s);
                XmlElement p = doc.DocumentElement;
                string file = p.GetAttribute("file");
                return new[] { null, p.GetAttribute("name"), file, p.GetAttribute("version"), (file != "" && zip.GetEntry(file) != null) ? "true" : "false" };
            }
        }

        private static void WriteModulesParameter()
        {
            if (!File.Exists(myConfigFile)) return;
            var doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.Load(myConfigFile);
            XmlNode parameter = doc.SelectSingleNode("/BxServiceConfigurationManager/ServiceConfig/Services/ServiceEntry[ID='BXServiceBroker']/Parameters/ParameterEntry[Name='MODULES']");
            if (parameter == null) return;
            var files = new List<string>();
            foreach (string[] m in ListModules())
                if (m[0] != null) files.Add(m[2]);
            XmlNode value = parameter["Value"] ?? parameter.AppendChild(doc.CreateElement("Value"));
            value.InnerText = string.Join(",", files);
            doc.Save(myConfigFile);
        }
    }
}
