// Stand-in for the application server (Glassfish): the REST admin calls that GlassfishInterface
// makes on the admin port, and the applications' about pages on the web port. Its state is the
// domain folder: config/domain.xml and the folders under applications.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml;

namespace GlassfishStandIn
{
    public static class Program
    {
        private const string POOLS = "/management/domain/resources/jdbc-connection-pool";
        private const string RESOURCES = "/management/domain/resources/jdbc-resource";
        private static string myDomainDir;
        private static string myDomainXml;
        private static int myAdminPort;
        private static string myAdminAuthorization;

        /// <summary>
        /// Usage: GlassfishStandIn.exe DOMAIN_DIR [ADMIN_USER ADMIN_PASSWORD], the admin account
        /// being admin/admin when not given. Serves until killed.
        /// </summary>
        public static void Main(string[] args)
        {
            myDomainDir = args[0];
            string account = args.Length > 2 ? args[1] + ":" + args[2] : "admin:admin";
            myAdminAuthorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(account));
            myDomainXml = Path.Combine(myDomainDir, "config", "domain.xml");
            var doc = new XmlDocument();
            doc.Load(myDomainXml);
            myAdminPort = ReadPort(doc, "admin-listener");
            int webPort = ReadPort(doc, "http-listener-1");

            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + myAdminPort + "/");
            listener.Prefixes.Add("http://localhost:" + webPort + "/");
            listener.Start();
            Console.WriteLine("GlassfishStandIn: admin port " + myAdminPort + ", web port " + webPort);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url);
                try
                {
                    Handle(ctx);
                }
                catch (Exception ex)
                {
                    Reply(ctx, 500, Map("FAILURE", ex.Message));
                }
            }
        }

        private static int ReadPort(XmlDocument doc, string protocol)
        {
            return int.Parse(doc.SelectSingleNode("//network-listeners/network-listener[@protocol='" + protocol + "']/@port").Value);
        }

        private static void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            string op = req.HttpMethod + " " + path;

            // About pages are sent as the raw text of applications/NAME/about.xhtml with a
            // text/xml type; the server would render the page through the application instead.
            if (req.Url.Port != myAdminPort)
            {
                Match am = Regex.Match(op, "^GET /([^/]+)/faces/about\\.xhtml$");
                string file = Path.Combine(myDomainDir, "applications", am.Groups[1].Value, "about.xhtml");
                if (am.Success && File.Exists(file))
                    Reply(ctx, 200, File.ReadAllText(file), "text/xml");
                else
                    Reply(ctx, 404, "Not found", "text/plain");
                return;
            }
            if (req.Headers["Authorization"] != myAdminAuthorization)
            {
                ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"admin-realm\"");
                Reply(ctx, 401, Map("FAILURE", "Authentication failed"));
                return;
            }

            string body = new StreamReader(req.InputStream).ReadToEnd();
            var form = HttpUtility.ParseQueryString(body);
            var doc = new XmlDocument();
            doc.Load(myDomainXml);
            XmlNode resources = doc.SelectSingleNode("/domain/resources");
            string name = form["name"] ?? form["id"];
            string pool = "jdbc-connection-pool[@name='" + (form["connectionpoolid"] ?? name) + "']";

            if (op == "GET /management/domain/applications/application")
                Reply(ctx, 200, List(path, Directory.GetDirectories(Path.Combine(myDomainDir, "applications")).Select(Path.GetFileName)));
            else if (op == "GET " + POOLS || op == "GET " + RESOURCES)
            {
                string xpath = op.EndsWith("pool") ? "jdbc-connection-pool/@name" : "jdbc-resource/@jndi-name";
                Reply(ctx, 200, List(path, resources.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.Value)));
            }
            else if (op == "POST " + POOLS)
            {
                if (resources.SelectSingleNode(pool) != null)
                {
                    Reply(ctx, 400, Map("FAILURE", "A resource named " + name + " already exists."));
                    return;
                }
                XmlNode p = Add(resources, "jdbc-connection-pool", "name", name, "description", form["description"], "ping", form["ping"],
                    "datasource-classname", form["datasourceClassname"], "res-type", form["resType"]);
                // As the command line's --property takes them: key=value pairs joined by colons.
                foreach (string pair in (form["property"] ?? "").Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
                    Add(p, "property", "name", pair.Split('=')[0], "value", pair.Substring(pair.IndexOf('=') + 1));
                doc.Save(myDomainXml);
                Reply(ctx, 200, Map("SUCCESS", "JDBC connection pool " + name + " created."));
            }
            else if (op == "POST " + RESOURCES)
            {
                if (resources.SelectSingleNode("jdbc-resource[@jndi-name='" + name + "']") != null)
                    Reply(ctx, 400, Map("FAILURE", "A resource named " + name + " already exists."));
                else if (resources.SelectSingleNode(pool) == null)
                    Reply(ctx, 400, Map("FAILURE", "No connection pool named " + form["connectionpoolid"] + "."));
                else
                {
                    // Only the jdbc-resource element is written; the server would also add a
                    // resource-ref for the target server, which is left out here.
                    Add(resources, "jdbc-resource", "jndi-name", name, "pool-name", form["connectionpoolid"]);
                    doc.Save(myDomainXml);
                    Reply(ctx, 200, Map("SUCCESS", "JDBC resource " + name + " created."));
                }
            }
            else if (Regex.IsMatch(op, "^POST " + POOLS + "/[^/]+/property$"))
            {
                name = HttpUtility.UrlDecode(path.Split('/')[5]);
                XmlNode p = resources.SelectSingleNode("jdbc-connection-pool[@name='" + name + "']");
                if (p == null)
                {
                    Reply(ctx, 404, Map("FAILURE", "No connection pool named " + name + "."));
                    return;
                }
                foreach (XmlNode old in p.SelectNodes("property"))
                    p.RemoveChild(old);
                // A JSON array of {'name':'N','value':'V'} objects.
                foreach (var property in new JavaScriptSerializer().Deserialize<List<Dictionary<string, string>>>(body))
                    Add(p, "property", "name", property["name"], "value", property["value"]);
                doc.Save(myDomainXml);
                Reply(ctx, 200, Map("SUCCESS", "Properties of " + name + " set."));
            }
            else
                Reply(ctx, 404, Map("FAILURE", "No such resource: " + op));
        }

        // Appends an element with the given attribute name/value pairs.
        private static XmlNode Add(XmlNode parent, string element, params string[] attributes)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(element);
            for (int i = 0; i < attributes.Length; i += 2)
                e.SetAttribute(attributes[i], attributes[i + 1] ?? "");
            return parent.AppendChild(e);
        }

        private static string List(string path, IEnumerable<string> names)
        {
            var sb = new StringBuilder("<map><entry key=\"exit_code\" value=\"SUCCESS\"/><entry key=\"message\"></entry><entry key=\"extraProperties\"><map><entry key=\"childResources\"><map>");
            foreach (string n in names)
                sb.Append("<entry key=\"" + SecurityElement.Escape(n) + "\" value=\"http://localhost:" + myAdminPort + path + "/" + HttpUtility.UrlEncode(n) + "\"/>");
            return sb + "</map></entry></map></entry></map>";
        }

        private static string Map(string exitCode, string message)
        {
            return "<map><entry key=\"exit_code\" value=\"" + exitCode + "\"/><entry key=\"message\">" + SecurityElement.Escape(message) + "</entry></map>";
        }

        /// <summary>
        /// Replies are always XML of this map form, whatever Accept header or .json suffix the
        /// request carries, whereas the server can also answer in JSON or HTML.
        /// </summary>
        private static void Reply(HttpListenerContext ctx, int status, string body, string contentType = "application/xml")
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
    }
}
