using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Obrefen.Cloud.CommonVPClient;
using Obrefen.Cloud.CommonVPClient.Authentication;
using Obrefen.Cloud.CommonVPClient.Task;

/// <summary>
/// Runs stubs/CloudService under Mono on a free port for one test, with its own jobs folder.
/// </summary>
public sealed class CloudServiceStandIn : IDisposable
{
    private readonly Process _process;

    public CloudServiceStandIn()
    {
        // Port 0 lets the system pick an unused loopback port; the probe is stopped at once so the
        // service can bind that same number.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port;
        JobsFolder = NewFolder();
        _process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"",
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CloudService.exe"), port, JobsFolder))
        { UseShellExecute = false, RedirectStandardOutput = true });
        // The first line says that it listens.
        _process.StandardOutput.ReadLine();
    }

    public string Url { get; private set; }

    public string JobsFolder { get; private set; }

    public static string NewFolder()
    {
        // Every call gives a new folder under the temp path, so parallel tests never share jobs,
        // tasks or user folders.
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vp-tests", Guid.NewGuid().ToString("N"))).FullName;
    }

    /// <summary>
    /// Goes through the sign-in steps as the authentication form does; returns the token.
    /// </summary>
    public string SignIn(string email, string password)
    {
        GenesisAuthentication authentication = new GenesisAuthentication(Url + "/auth", LocalUser.GetVirtualPrintApplicationId());
        AuthenticationResponse response = authentication.EmailLookup(email);
        // Only the password field is filled in; the other UI values go back as the lookup returned
        // them.
        GenesisAadHelper.FindUiParameterByName(response, "password").DictionaryValue = password;
        response = authentication.Step(Values(response), response.ServiceUrl);
        return authentication.FinalStep(Values(response), response.ServiceUrl);
    }

    /// <summary>
    /// A dispatcher as the tray app makes it, raising its events on the thread pool.
    /// </summary>
    public TaskDispatcher NewDispatcher(string token, string jobPath, string taskPath)
    {
        SynchronizationContext previous = SynchronizationContext.Current;
        // With no current context while the dispatcher is built, it cannot capture the test
        // thread's context; the previous one is restored in finally even if construction throws.
        SynchronizationContext.SetSynchronizationContext(null);
        try
        {
            return new TaskDispatcher(new TaskDispatcherParam
            {
                AuthenticationToken = token, CloudServiceUrl = Url + "/cloud", JobPath = jobPath, TaskPath = taskPath, DirectPrintEnabled = true,
            });
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    public void Dispose()
    {
        // The offline test disposes the service itself before its using block does; on that second
        // call HasExited is true, so nothing is killed twice.
        if (!_process.HasExited)
        {
            _process.Kill();
            // Waiting for exit means the service is gone before the test goes on to expect an
            // unreachable cloud.
            _process.WaitForExit();
        }
    }

    private static IDictionary<string, string> Values(AuthenticationResponse response)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        foreach (UiParamGroup group in response.UiParamGroups)
        {
            foreach (UiParam param in group.UiParams)
            {
                // Parameters from all groups land in one flat table; a name repeated in a later
                // group overwrites the earlier value.
                values[param.DictionaryName] = param.DictionaryValue;
            }
        }
        return values;
    }
}
