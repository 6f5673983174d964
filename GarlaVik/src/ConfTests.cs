/*
 * Checks whether configured database and SAP Business One DI API connections work, and lists the
 * companies a server offers. TestDBConnection opens and closes a plain connection, using ODBC for
 * HANA and SqlClient otherwise, and reports failure through an out message. TestSAPConnection and
 * GetCompanies create a DI API Company object by CLSID, fill it through SetDIConnectionParams,
 * then connect or read the company list and disconnect. QueryAvailableDatabases asks for the
 * company list with the given credentials first and retries with blank ones when that yields
 * nothing.
 */
using BxServiceLib.Configuration;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Runtime.InteropServices;
using BxServiceLib.Enums;

namespace GarlaVik
{
    /// <summary>
    /// The integer constants are written into the DI API DbServerType and language properties by
    /// SetDIConnectionParams.
    /// </summary>
    public class ConfTests
    {
   
            //DBServerType
            public const int BoDataServerTypes_MSSQL2005 = 4;
            public const int BoDataServerTypes_MSSQL2008 = 6;
            public const int BoDataServerTypes_MSSQL2012 = 7;
            public const int BoDataServerTypes_MSSQL2014 = 8;
            public const int BoDataServerTypes_HANADB = 9;
            public const int BoDataServerTypes_MSSQL2016 = 10;
            public const int BoDataServerTypes_MSSQL2017 = 11;
            public const int BoDataServerTypes_MSSQL2019 = 15;
            public const int BoDataServerTypes_MSSQL2022 = 17;

            //Languages
            public const int BoSuppLangs_ln_English = 3;


        /// <summary>
        /// Returns true once a connection opens and closes. Only OdbcException or SqlException is
        /// turned into false plus its message; any other exception reaches the caller.
        /// </summary>
        public static bool TestDBConnection(DBConfData cd, out string errorMessage)
        {
            errorMessage = null;

            if (cd.DatabaseType == "HANADB")
            {

                // Port is joined with a colon, so server "host" and port 30015 give "host:30015".
                string serverAddress = cd.DatabaseServer + ":" + cd.DatabasePort;

                //detect x86 or x64
                OdbcConnectionStringBuilder connectionBuilder = new OdbcConnectionStringBuilder();

                string dbServer = serverAddress;
                string dbName = null;


                // IntPtr.Size is 8 in a 64-bit process, so the driver name follows the bitness of
                // the running process.
                if (IntPtr.Size == 8)
                {
                    connectionBuilder.Driver = "HDBODBC";
                }
                else
                {
                    connectionBuilder.Driver = "HDBODBC32";
                }
                // A "name@host" server value is split at the first '@': "DB1@host:30015" gives
                // ServerNode "host:30015" and database name "DB1"; without '@' the whole address
                // stays the server node.
                int splitPoint = serverAddress.IndexOf("@", StringComparison.InvariantCulture);
                if ((splitPoint != -1) && (serverAddress.Length > splitPoint))
                {
                    dbServer = serverAddress.Substring(splitPoint + 1);
                    dbName = serverAddress.Substring(0, splitPoint);
                }
                
                connectionBuilder["ServerNode"] = dbServer;
                connectionBuilder["UID"] = cd.DatabaseUsername;
                connectionBuilder["PWD"] = cd.DatabasePassword;

                // An empty prefix, as in "@host", leaves dbName empty, so no DATABASENAME key is
                // added.
                if (!String.IsNullOrEmpty(dbName))
                {
                    connectionBuilder["DATABASENAME"] = dbName;
                }
                
                
                try
                {
                    // The connection is disposed right after Open, so only reachability and
                    // credentials are checked.
                    using (OdbcConnection hanaConnection = new OdbcConnection(connectionBuilder.ConnectionString))
                    {
                        hanaConnection.Open();
                    }

                    return true; //SUCCESS
                }
                catch (OdbcException OdbcExcp)
                {
                    errorMessage = OdbcExcp.Message;
                    return false;
                }
            }
            else
            {
                try
                {
                    // SqlClient takes the port after a comma: server "sql01" with port 1450
                    // becomes "sql01,1450", while port 0 or 1433 leaves the name unchanged.
                    string serverWithPort = cd.DatabaseServer;
                    if (cd.DatabasePort > 0 && cd.DatabasePort != 1433) //exclude 1433 default port from connection string due to issues from SAP
                        serverWithPort += "," + cd.DatabasePort.ToString();
                    SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder();
                    // The ?? fallbacks keep null configuration values out of the builder setters,
                    // so a missing value becomes an empty string.
                    connectionBuilder.DataSource = serverWithPort ?? string.Empty;
                    connectionBuilder.UserID = cd.DatabaseUsername ?? string.Empty;
                    connectionBuilder.Password = cd.DatabasePassword ?? string.Empty;

                    using (DbConnection sqlConnection = new SqlConnection(connectionBuilder.ConnectionString))
                    {
                        sqlConnection.Open();
                    }

                    return true; //SUCCESS
                }
                catch (SqlException SqlExcp)
                {
                    errorMessage = SqlExcp.Message;
                    return false;
                }
            }
            
        }

        /// <summary>
        /// diCompany is dynamic, so both a typed Company and a late-bound COM object can be filled.
        /// For HANA the port is added to the server as "server:port"; SQL Server versions use the
        /// server name alone. Domain credentials go into UserName and Password only when a domain
        /// user name is given.
        /// </summary>
        protected static void SetDIConnectionParams(dynamic diCompany, string server, int port, string sqlUsername,
            string sqlPassword, string sqlVersion, string domainUserName, string domainPassword)
        {
            var dbServerName = server;
            if (sqlVersion == "HANADB") dbServerName += ":" + port;
            diCompany.Server = dbServerName; //Name of the Server
            diCompany.UseTrusted = false; //If you use Trusted Connection, else false
            diCompany.DbUserName = sqlUsername; //DBUserName
            diCompany.DbPassword = sqlPassword; //Password
            if (!string.IsNullOrEmpty(domainUserName))
            {
                diCompany.UserName = domainUserName;
                diCompany.Password = domainPassword;
            }

            // A version string that matches no case, such as "MSSQL 2000", leaves DbServerType at
            // whatever the object already holds.
            switch (sqlVersion)
            {
                case "MSSQL 2005":
  
                    diCompany.DbServerType = BoDataServerTypes_MSSQL2005;
                    break;
                case "MSSQL 2008":
                    diCompany.DbServerType = BoDataServerTypes_MSSQL2008;
                    break;
                case "MSSQL 2012":
                    diCompany.DbServerType = BoDataServerTypes_MSSQL2012;
                    break;
                case "MSSQL 2014":
                    diCompany.DbServerType = BoDataServerTypes_MSSQL2014;
                    break;
                case "MSSQL 2016":
                    diCompany.DbServerType = BoDataServerTypes_MSSQL2016;
                    break;
                case "MSSQL 2017":
                    diCompany.DbServerType = BoDataServerTypes_MSSQL2017;
                    break;
                case "MSSQL 2019":
                    diCompany.DbServerType = BoDataServerTypes_MSSQL2019;
                    break;
                case "MSSQL 2022":
                    diCompany.DbServerType = BoDataServerTypes_MSSQL2022;
                    break;
                case "HANADB":
                    diCompany.DbServerType = BoDataServerTypes_HANADB;
                    break;
            }
            diCompany.language = BoSuppLangs_ln_English;

        }
        /// <summary>
        /// Each ProgID that creates an object replaces the earlier result, so 100.0 wins over 90.0
        /// when both are registered. Failures only reach debug output. The 88.0 fallback runs only
        /// when both attempts failed, and because throwOnError is true it throws if that ProgID is
        /// also missing.
        /// </summary>
        public static dynamic GetCOMCompany()
        {
            string id2005_2007 = "SAPbobsCOM.Company.88.0";
            string id2010 = "SAPbobsCOM.Company.90.0";
            string id2017 = "SAPbobsCOM.Company.100.0";

            dynamic diCompany = null;
            try
            {
                diCompany = Activator.CreateInstance(Type.GetTypeFromProgID(id2010, true));
            }
            catch (Exception excp)
            {
                Debug.WriteLine(excp.ToString());
            }

            try
            {
                diCompany = Activator.CreateInstance(Type.GetTypeFromProgID(id2017, true));
            }
            catch (Exception excp)
            {
                Debug.WriteLine(excp.ToString());
            }

            //fallback
            if (diCompany == null)
            {
                diCompany = Activator.CreateInstance(Type.GetTypeFromProgID(id2005_2007, true));
            }

            return diCompany;
        }

        /// <summary>
        /// Returns true or throws, never false. Database settings are applied without domain
        /// credentials, then CompanyDB and the SAP user fill UserName and Password.
        /// </summary>
        public static bool TestSAPConnection(DatabaseEntry de)
        {
            SAPbobsCOM.Company diCompany = (SAPbobsCOM.Company)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("632F4591-AA62-4219-8FB6-22BCF5F60100")));
         
            SetDIConnectionParams(diCompany, 
                de.Server, de.Port, de.SQLUser, de.SQLPassword, de.SQLVersion, null, null);

            diCompany.CompanyDB = de.DatabaseName;
            diCompany.UserName = de.SAPUsername;
            diCompany.Password = de.SAPPassword;

            // Connect returns 0 on success; any other code is read back through GetLastError and
            // thrown with the server, port, users and company, without passwords.
            int lRetCode = diCompany.Connect();

            if (lRetCode != 0)
            {
                int lErrCode;
                string sErrMsg;
                diCompany.GetLastError(out lErrCode, out sErrMsg);
                throw new DITesterUserException($"Connection to company failed: {lErrCode} {sErrMsg}{Environment.NewLine}Server={de.Server} Port={de.Port} User={de.SQLUser} SAPCompany={de.DatabaseName} SAPUser={de.SAPUsername}");
            }

            // Disconnecting ends the session that the test opened.
            if (diCompany.Connected)
                diCompany.Disconnect();

            return true;
        }

        /// <summary>
        /// An empty list triggers one retry with blank SQL and domain credentials. That includes a
        /// failed list call, because GetCompanies swallows its exceptions. The second result is
        /// returned even if it is also empty.
        /// </summary>
        public static List<SAPCompanyEntry> QueryAvailableDatabases(DBConfData gdb, string domainUserName, string domainPassword)
        {
            var result = GetCompanies(gdb, domainUserName, domainPassword, true);
            if (result.Count == 0)
            {
                result = GetCompanies(gdb, domainUserName, domainPassword, false);
            }

            return result;
        }

        private static List<SAPCompanyEntry> GetCompanies(DBConfData gdb, string domainUserName, string domainPassword, bool withPassword)
        {
            List<SAPCompanyEntry> retVal = new List<SAPCompanyEntry>();
            SAPbobsCOM.Company diCompany = (SAPbobsCOM.Company)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("632F4591-AA62-4219-8FB6-22BCF5F60100")));
            // The blank variant passes empty strings, so the domain branch in
            // SetDIConnectionParams is skipped and the database user and password are empty.
            if (withPassword)
            {
                SetDIConnectionParams(diCompany,
                    gdb.DatabaseServer, gdb.DatabasePort, gdb.DatabaseUsername, gdb.DatabasePassword, gdb.DatabaseType, domainUserName, domainPassword);
            }
            else
            {
                SetDIConnectionParams(diCompany,
                    gdb.DatabaseServer, gdb.DatabasePort, "", "", gdb.DatabaseType, "", "");
            }

            try
            {
                // Rows are read until EoF, each giving the dbName and cmpName columns. An
                // exception stops the loop, but entries already added are still returned.
                dynamic rs = diCompany.GetCompanyList();
                while (!rs.EoF)
                {
                    string dbname = rs.Fields.Item("dbName").Value.ToString();
                    string name = rs.Fields.Item("cmpName").Value.ToString();
                    retVal.Add(new SAPCompanyEntry(dbname, name));
                    rs.MoveNext();
                }
            }
            catch (Exception )
            {
                //cannot connect
            }

            // Connected is checked first, so Disconnect runs only on a live session.
            if (diCompany.Connected)
                diCompany.Disconnect();

            return retVal;
        }
    }
}
