/*
 * Checks that HTMLLogger writes one HTML page. Two loggers sharing a file append rows under a
 * single page head, and loaded bootstrapper and MSI logs become rows whose class names their
 * severity.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Obrefen.Installer.Platform.InfoLogging;
using Obrefen.Installer.Platform.InfoLogging.LogFileLoaders;
using Xunit;

public class HTMLLoggerTests
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    [Fact]
    public void TwoLoggersOnOneFileWriteThePageHeadOnceAndEachSeverity()
    {
        string path = Path.Combine(folder, "install.html");
        // The second logger is opened on the first one's LogFile parameter, so both write into one
        // file. The Single check on <html> then shows that the head is written once.
        HTMLLogger first = new HTMLLogger(path), second = new HTMLLogger(first.GetParameters()["LogFile"]);
        first.StartLog("Install Log Start:");
        first.Output("normal", LogLevel.Trace);
        second.OutputImportant("important");
        second.OutputWarning("warning");
        // OutputError is an extension method, called here in its static form. Its text must arrive
        // HTML-escaped.
        ILoggerExtension.OutputError(second, "error <b>");

        string html = File.ReadAllText(path);
        Assert.Single(Regex.Matches(html, "<html>"));
        Assert.Contains("<td>Header</td><td>Install Log Start: ", html);
        Assert.Contains("<td>Normal</td><td>normal [Trace]</td>", html);
        Assert.Contains("<td>Important</td><td>important</td>", html);
        Assert.Contains("<td>Warning</td><td>warning</td>", html);
        Assert.Contains("<tr class=\"error\"><td>", html);
        Assert.Contains("error &lt;b&gt;", html);
    }

    [Fact]
    public void LoadLogFileMergesBootstrapperAndMsiLogsWithTheirSeverities()
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "bs.log"), "extracting\n\nError: disk low\nNote: fine\n");
        // The MSI log is written in UTF-16.
        File.WriteAllText(Path.Combine(folder, "msi.log"), "=== Verbose logging started ===\nAction start 12:00:00: INSTALL.\nAction ended: INSTALL. Return value 3.\n", Encoding.Unicode);
        HTMLLogger logger = new HTMLLogger(Path.Combine(folder, "install.html"));

        logger.LoadLogFile(new RawEntryLogFileLoader(Path.Combine(folder, "bs.log")));
        logger.LoadLogFile(new MSILogFileLoader(Path.Combine(folder, "msi.log")));

        string html = File.ReadAllText(Path.Combine(folder, "install.html"));
        // The first four classes come from bs.log: a header, then normal, error and normal for its
        // three non-empty lines. The blank line therefore makes no row.
        Assert.Equal("header normal error normal header important header error",
            string.Join(" ", Regex.Matches(html, "<tr class=\"(\\w+)\">").Cast<Match>().Select(row => row.Groups[1].Value)));
        Assert.Contains("<td></td><td>Error</td><td>Error: disk low</td>", html);
        Assert.Contains("Loaded log: " + Path.Combine(folder, "msi.log"), html);
    }
}
