/*
 * Wraps the application server's REST admin interface: it lists deployed applications, JDBC
 * connection pools and resources, creates missing pools and resources, and sets a pool's SQL
 * properties. Admin requests go through HttpGETXML or HttpPostXML with the stored credentials.
 * HandleResult parses each XML reply and throws unless exit_code is SUCCESS. Listing methods read
 * the child resource keys from the reply. Version lookups go to the public port without
 * credentials and bypass HandleResult. The create-if-needed methods list existing names first and
 * post only what is missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using System.Xml;
using BxServiceLib.Base;
using BxServiceLib.Configuration;
using ParEntry = BxServiceLib.Base.RESTLib.ParEntry;

namespace GarlaVik.Modules.Glassfish
{
	public class GlassfishInterface
	{
		protected string myBaseURL;
		protected string myUsername;
		protected string myPassword;
		protected string myPublicURL;

		protected const string BXConnectionPool = "BxConnectionPool";
		protected const string BXConnectionResource = "jdbc/BxConnection";
        /// <summary>
        /// Per-database names: database "Sales" gives pool "BxCP_Sales" and resource
        /// "jdbc/BxCP_Sales".
        /// </summary>
        protected const string BXCompanyConnectionPoolPrefix = "BxCP_";
        protected const string BXCompanyConnectionResourcePrefix = "jdbc/BxCP_";

        protected const string EXITCODE_SUCCESS = "SUCCESS";

        public GlassfishInterface(string server, int adminPort, int publicPort, string username, string password)
        {
            myUsername = username;
            myPassword = password;

            myBaseURL = "http://" + server + ":" + adminPort;
            myPublicURL = "http://" + server + ":" + publicPort;
        }


        protected List<string> ListResources(string urlPart)
		{
            var url = myBaseURL + urlPart;
            var res = HttpGETXML(url);
            var xml = new XmlDocument();
            xml.LoadXml(res);
            // Each key of the childResources map is one resource name; a reply without that map
            // yields an empty list.
            var entries = xml.SelectNodes("//entry[@key='childResources']/map/entry");

            var keys = new List<string>();
            foreach (XmlNode n in entries)
            {
                keys.Add(n.Attributes["key"].Value);
            }

            return keys;
        }
        /// <summary>
        /// A reachable about page with a version node turns "orders" into "orders (1.2)". Any
        /// failure, whether unreachable, non-XML or missing the node, leaves the name unchanged.
        /// </summary>
        public List<string> ListApplicationsWithVersions()
        { 
            var apps = ListApplications();
            //Get version for each application
            for (int i = 0; i < apps.Count; i++)
            {
                var url = GetAppURL(apps[i]) + "/faces/about.xhtml";

                try
                {
                    // This goes through RESTLib directly instead of HttpGETXML, so the page does
                    // not need an exit_code entry.
                    var res = RESTLib.HttpGet(url, false, null, null);
                    var xml = new XmlDocument();
                    xml.LoadXml(res);
                    var vnode = xml.SelectSingleNode("//version");
                    var version = vnode.InnerText;
                    apps[i] += " (" + version + ")";
                }
                catch (Exception)
                {
                    //not so important
                }
            }

            return apps;
        }

        private string GetAppURL(string app)
        {
            return myPublicURL + "/" + app;
        }

        public List<string> ListApplications()
		{
            return ListResources("/management/domain/applications/application");
        }

        public List<string> ListConnectionPools()
        {
            return ListResources("/management/domain/resources/jdbc-connection-pool");
        }

        public List<string> ListJDBCResources()
        {
            return ListResources("/management/domain/resources/jdbc-resource");
        }

        public void CreateConnectionResource(string resourceID, string poolID)
        {
            var url = myBaseURL + "/management/domain/resources/jdbc-resource";

            var par = new List<ParEntry>();
            par.Add(new ParEntry("id", resourceID));
            par.Add(new ParEntry("connectionpoolid", poolID));
            HttpPostXML(url, par);
        }

        /// <summary>
        /// Safe to repeat: a second call finds both names and posts nothing. The pool is created
        /// with an empty property string; SetDatabaseForBXConnectionPool fills it later.
        /// </summary>
        public void CreateBXConnectionPoolAndResourceIfNeeded()
        {
            var pools = ListConnectionPools();
            if (!pools.Contains(BXConnectionPool))
            {
                CreateJDBCConnectionPool(BXConnectionPool, "");
            }

            var resources = ListJDBCResources();
            if (!resources.Contains(BXConnectionResource ))
            {
                CreateConnectionResource(BXConnectionResource, BXConnectionPool);
            }
        }

        public void CreatePoolsAndDatabases(List<string> databases)
        {
            // Both lists are fetched once and not updated in the loop, so a database named twice
            // in the input is posted twice.
            var pools = ListConnectionPools();
            var resources = ListJDBCResources();


            foreach (var database in databases)
            {
                var pool = BXCompanyConnectionPoolPrefix + database;
                var res = BXCompanyConnectionResourcePrefix + database;

                if (!pools.Contains(pool))
                {
                    CreateJDBCConnectionPool(pool, "");
                }

                if (!resources.Contains(res))
                {
                    CreateConnectionResource(res, pool);
                }
            }
        }

        /// <summary>
        /// Returns the raw reply on success. A reply lacking the exit_code or message entry throws
        /// NullReferenceException before the check is reached.
        /// </summary>
        protected string HandleResult(string result)
        {
            var xml = new XmlDocument();
            xml.LoadXml(result);
            var ec = xml.SelectSingleNode("//entry[@key='exit_code']");
            var exitcode = ec.Attributes["value"].Value;
            var mess = xml.SelectSingleNode("//entry[@key='message']");
            var message = mess.InnerText;

            if (exitcode == EXITCODE_SUCCESS)
                return result;
            else
                throw new Exception("REST Error: " + exitcode + " " + message);
        }

        public void CreateJDBCConnectionPool(string poolName, string sqlProperties)
        {
            var url = myBaseURL + "/management/domain/resources/jdbc-connection-pool";

            var par = new List<ParEntry>();
            par.Add(new ParEntry("description", "BX Pool " + poolName));
            par.Add(new ParEntry("name", poolName));
            par.Add(new ParEntry("ping", "true"));
            par.Add(new ParEntry("datasourceClassname", "com.microsoft.sqlserver.jdbc.SQLServerDataSource"));
            par.Add(new ParEntry("resType","javax.sql.DataSource"));
            // The whole property set is sent as one preformatted string value.
            par.Add(new ParEntry("property", sqlProperties));

            HttpPostXML(url, par);
        }

        protected string HttpPostXML(string url, List<ParEntry> par)
        {
            return HandleResult(RESTLib.HttpPost(url, par, true, myUsername, myPassword));
        }

        protected string HttpGETXML(string url)
        {
            return HandleResult(RESTLib.HttpGet(url, true, myUsername, myPassword));
        }

        /// <summary>
        /// Key and value are escaped for JavaScript, so a quote in either one stays in its string.
        /// </summary>
        protected void AddJSPart(List<string> jsParts, string key, string value)
        {
            jsParts.Add("{'name':'" + HttpUtility.JavaScriptStringEncode(key) + "','value':'" + HttpUtility.JavaScriptStringEncode(value) + "'}");
        }

        /// <summary>
        /// Posts all properties as one JSON array to the pool's property endpoint. HandleResult
        /// throws unless the reply's exit_code is SUCCESS.
        /// </summary>
        public void UpdateJDBCConnectionPool(string poolName, Dictionary<string, string> sqlProperties)
        {
            // The pool name is URL-encoded because it becomes a path segment.
            var url = myBaseURL + "/management/domain/resources/jdbc-connection-pool/" + HttpUtility.UrlEncode(poolName) + "/property";

            var jsParts = new List<string>();

            foreach (var e in sqlProperties)
            {
                AddJSPart(jsParts, e.Key, e.Value);
            }

            // Two properties give a body like
            // [{'name':'portNumber','value':'1433'},{'name':'user','value':'x'}].
            var js = "[" + string.Join(",", jsParts.ToArray()) + "]";
            HandleResult(RESTLib.HttpPostJSON(url, js, myUsername, myPassword));
        }

        /// <summary>
        /// Maps the entry's five fields to pool properties, and only on the shared
        /// BxConnectionPool, not the per-database pools.
        /// </summary>
        public void SetDatabaseForBXConnectionPool(DatabaseEntry de)
        {
            var sqlProperties = new Dictionary<string, string>();
            sqlProperties.Add("portNumber", de.Port.ToString());
            sqlProperties.Add("password", de.SQLPassword);
            sqlProperties.Add("user", de.SQLUser);
            sqlProperties.Add("serverName", de.Server);
            sqlProperties.Add("databaseName", de.DatabaseName);
            UpdateJDBCConnectionPool(BXConnectionPool, sqlProperties);
        }

        internal void Test()
        {
            //testing only!
            var sqlProperties = new Dictionary<string, string>();
            sqlProperties.Add("portNumber", "1433");
            sqlProperties.Add("password", "sasa");
            sqlProperties.Add("user", "sa");
            sqlProperties.Add("serverName", "localhost");
            sqlProperties.Add("databaseName", "TESTBXPPS");
            UpdateJDBCConnectionPool(BXConnectionPool, sqlProperties);
        }


        /// <summary>
        /// Any failure to list applications, whether no connection, a rejected login or a
        /// non-SUCCESS exit code, counts as not running and is written only to debug output.
        /// </summary>
        internal bool IsRunning()
        {
            try
            {
                ListApplications();
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                return false;
            }
        }
    }
}
