namespace Obrefen.Cloud.Common
{
    using System.Diagnostics;
    using System.Reflection;

    /// <summary>
    /// Names the code that writes a trace line.
    /// </summary>
    public class TraceHelper
    {
        /// <summary>
        /// "Class.Method" of the caller.
        /// </summary>
        public string GetClassandMethodName()
        {
            MethodBase method = new StackFrame(1).GetMethod();
            return string.Format("{0}.{1}", method.DeclaringType.Name, method.Name);
        }
    }
}
