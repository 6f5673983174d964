namespace BxServiceLib.Configuration
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// One configured service: its Windows service, its parameters and the names of its databases.
    /// </summary>
    public class ServiceEntry
    {
        public string ID;
        public string Name;
        public string Type;
        public string WindowsServiceName;
        public List<ParameterEntry> Parameters = new List<ParameterEntry>();
        public List<string> Databases = new List<string>();

        /// <summary>
        /// Returns null when the parameter is missing.
        /// </summary>
        public string GetParameter(string name)
        {
            return Parameters.FirstOrDefault(p => p.Name == name)?.Value;
        }

        public int GetParameterInt(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetParameter(name), out value) ? value : defaultValue;
        }

        public bool GetParameterBool(string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetParameter(name), out value) ? value : defaultValue;
        }
    }
}
