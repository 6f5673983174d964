/*
 * Pairs a database name with a company name and formats them for display.
 */
namespace GarlaVik
{
    using System;

    public class SAPCompanyEntry
    {
        #region Public Variables
        public string DBName;
        public string CompanyName;
        #endregion

        public SAPCompanyEntry(string dbName, string companyName)
        {
            DBName = dbName;
            CompanyName = companyName;
        }

        /// <summary>
        /// Company name comes first: company "Alpha" with database "DB1" gives "Alpha - DB1".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} - {1}", CompanyName, DBName);
        }
    }
}
