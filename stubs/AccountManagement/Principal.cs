// Stand-in for System.DirectoryServices.AccountManagement, the directory (Active Directory or the machine's
// account store) as the launcher queries it. There is no directory service here, so every lookup fails as it
// does on Windows when the directory cannot be contacted: with a PrincipalServerDownException.
using System.Collections.Generic;
using System.Security.Principal;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// Thrown when the directory cannot be contacted.
    /// </summary>
    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message) { }
    }

    public class Principal
    {
        internal Principal(SecurityIdentifier sid)
        {
            Sid = sid;
        }

        public SecurityIdentifier Sid { get; }

        /// <summary>
        /// The groups that grant the principal its rights, looked up in the directory.
        /// </summary>
        public PrincipalSearchResult<Principal> GetAuthorizationGroups()
        {
            throw ServerDown();
        }

        internal static PrincipalServerDownException ServerDown()
        {
            return new PrincipalServerDownException("The server could not be contacted.");
        }
    }

    public class UserPrincipal : Principal
    {
        private UserPrincipal(SecurityIdentifier sid) : base(sid) { }

        /// <summary>
        /// The user that runs the current thread, looked up in the directory.
        /// </summary>
        public static UserPrincipal Current
        {
            get { throw ServerDown(); }
        }
    }

    /// <summary>
    /// The principals a directory query found.
    /// </summary>
    public class PrincipalSearchResult<T> : IEnumerable<T>
    {
        private readonly List<T> found = new List<T>();

        public IEnumerator<T> GetEnumerator() => found.GetEnumerator();

        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
