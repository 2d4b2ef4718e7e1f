// Plays msiexec's part for CustomActions.dll, and the setup bootstrapper's: it makes a stand-in
// Session from the NAME=VALUE arguments, calls each named custom action or bootstrapper entry point
// in turn and prints its result, then the session's properties.
//   CustomActionHost.exe <Action | Class.Method[:argument]> ... [NAME=VALUE ...]
// An action is a [CustomAction] method of CustomActionDll.CustomActions (e.g. LaunchUI); an entry
// point is a method of a class in CustomActionDll.Bootstrapper (e.g. BootstrapperState.SetMode:silent).
// MODE=Maintenance,Rollback gives the session's run modes; CustomActionData=K=V;K2=V2 the data of a
// deferred action.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;

namespace CustomActionHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            List<string> calls = new List<string>();
            foreach (string arg in args)
            {
                int equals = arg.IndexOf('=');
                if (equals > 0)
                    properties[arg.Substring(0, equals)] = arg.Substring(equals + 1);
                else
                    calls.Add(arg);
            }

            string modes;
            properties.TryGetValue("MODE", out modes);
            properties.Remove("MODE");
            Session session = new Session(properties, (modes ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(mode => (InstallRunMode)Enum.Parse(typeof(InstallRunMode), mode.Trim())).ToArray());

            Assembly customActions = typeof(CustomActionDll.CustomActions).Assembly;
            foreach (string call in calls)
            {
                string[] nameAndArgument = call.Split(new[] { ':' }, 2);
                string[] classAndMethod = nameAndArgument[0].Split('.');
                MethodInfo method = classAndMethod.Length == 1
                    ? typeof(CustomActionDll.CustomActions).GetMethod(classAndMethod[0])
                    : customActions.GetType("CustomActionDll.Bootstrapper." + classAndMethod[0])?.GetMethod(classAndMethod[1]);
                if (method == null || (classAndMethod.Length == 1 && !method.IsDefined(typeof(CustomActionAttribute))))
                {
                    Console.Error.WriteLine("No custom action or entry point named " + nameAndArgument[0]);
                    return 2;
                }

                try
                {
                    object result = method.Invoke(null, classAndMethod.Length == 1 ? new object[] { session } : new object[] { nameAndArgument.Length > 1 ? nameAndArgument[1] : string.Empty });
                    Console.WriteLine("{0} -> {1}", call, result);
                }
                catch (TargetInvocationException ex)
                {
                    Console.WriteLine("{0} threw {1}", call, ex.InnerException);
                    return 1;
                }
            }

            Console.WriteLine("Session properties:");
            foreach (KeyValuePair<string, string> property in properties.OrderBy(property => property.Key))
                Console.WriteLine("  {0}={1}", property.Key, property.Value);
            return 0;
        }
    }
}
