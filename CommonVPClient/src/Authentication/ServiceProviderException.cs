namespace Obrefen.Cloud.CommonVPClient.Authentication
{
    using System;

    /// <summary>
    /// An error that the cloud or authentication service answered, with the service's message.
    /// </summary>
    public class ServiceProviderException : Exception
    {
        public ServiceProviderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
