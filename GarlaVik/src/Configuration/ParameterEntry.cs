/*
 * A named configuration parameter stored as text, tagged with the kind of value it holds.
 */
namespace BxServiceLib.Configuration
{
    public enum ConfValueTypes
    {
        STRING,
        INT,
        BOOL,
        PASSWORD
    }

    public class ParameterEntry
    {
        public string Name;
        public ConfValueTypes ValueType;
        public string Description;
        public string Value;
    }
}
