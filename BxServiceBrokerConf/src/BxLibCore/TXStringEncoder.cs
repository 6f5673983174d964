namespace BxLibCore
{
    using System;
    using System.Text;

    /// <summary>
    /// Encodes a text for storing in the configuration file, where it is not to be read at a glance.
    /// </summary>
    public static class TXStringEncoder
    {
        public static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
