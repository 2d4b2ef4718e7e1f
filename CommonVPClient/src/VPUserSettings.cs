namespace Obrefen.Cloud.CommonVPClient
{
    /// <summary>
    /// What is kept for the user between runs, saved by LocalUser.
    /// </summary>
    public class VPUserSettings
    {
        public string AuthenticationToken { get; set; }
    }
}
