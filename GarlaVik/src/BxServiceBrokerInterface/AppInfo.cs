namespace BxServiceBrokerInterface
{
    /// <summary>
    /// A module loaded by the broker, as its admin interface reports it.
    /// </summary>
    public class AppInfo
    {
        public string AppName;
        public string Version;
        public bool Status;
    }
}
