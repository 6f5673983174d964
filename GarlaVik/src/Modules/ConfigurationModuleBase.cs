namespace GarlaVik.Modules
{
    using BxServiceLib.Base;

    /// <summary>
    /// What a service type adds to its configuration window: its own properties, read when the
    /// window opens and saved with the service's parameters. A type without a module of its own
    /// uses this one, which adds nothing.
    /// </summary>
    public class ConfigurationModuleBase
    {
        public virtual void Init()
        {
        }

        public virtual void AddProperties(CustomClass properties)
        {
        }

        public virtual void SaveProperties(CustomClass properties)
        {
        }
    }
}
