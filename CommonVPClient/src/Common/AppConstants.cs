namespace Obrefen.Cloud.Common
{
    /// <summary>
    /// Constants shared by the client's parts.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// Prefix of the client's debug trace lines.
        /// </summary>
        public const string JMBLDLOGLITERAL = "[JMBLD]";
    }
}
