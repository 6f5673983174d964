/*
 * Plain holder of database connection settings, exposed as public, mutable fields.
 */
namespace GarlaVik
{
    public class DBConfData
    {
        public string DatabaseType;
        public string DatabaseServer;
        public int DatabasePort;
        public string DatabaseUsername;
        public string DatabasePassword;
    }
}
