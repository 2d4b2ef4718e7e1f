namespace Obrefen.Cloud.CommonVPClient.Authentication
{
    using System.Windows.Forms;

    /// <summary>
    /// The sign-in dialog that the dispatcher's authentication task shows; the program hands it in.
    /// </summary>
    public interface IAuthenticationForm
    {
        /// <summary>
        /// The cloud token of the last sign-in that ended with OK.
        /// </summary>
        string AuthenticationToken { get; }

        DialogResult ShowDialog();
    }
}
