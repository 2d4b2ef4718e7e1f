/*
 * Covers the parameter helpers. ParamFile reads and writes keyed values in a file shared by two
 * instances, CommandLine.Parse splits NAME=VALUE arguments, and VersionToLong orders version
 * strings. The tests also cover IAppInstallState round-tripping through XmlSerializer and the
 * string tables looking up texts.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.Core.Internationalization;
using Obrefen.Installer.Platform.Core.StringResolver;
using Obrefen.Installer.Platform.Parameters;
using Obrefen.Installer.Platform.Parameters.SerializableTypes;
using Xunit;

public class ParametersTests
{
    [Fact]
    public void TwoParamFilesOnOneFileSeeEachOthersWrites()
    {
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ipf");
        // Both instances use one path, and each read sees the other instance's latest write. A
        // missing key reads as "".
        ParamFile bootstrapper = new ParamFile(path), installer = new ParamFile(path);
        Assert.Equal("", installer.Read("COMMAND_LINE"));

        bootstrapper.Write("COMMAND_LINE", "A=1 B=2");
        installer.Write("REBOOT_REQUIRED", "false");
        // Keys match without regard to case, so command_line replaces COMMAND_LINE and the file
        // ends with two lines.
        installer.Write("command_line", "A=3");

        Assert.Equal("A=3", bootstrapper.Read("COMMAND_LINE"));
        Assert.Equal("false", bootstrapper.Read("REBOOT_REQUIRED"));
        Assert.Equal("", bootstrapper.Read("INSTALLDIR"));
        Assert.Equal(2, File.ReadAllLines(path).Length);
    }

    [Fact]
    public void CommandLineParseReadsQuotedValuesAndSkipsSwitches()
    {
        // Doubled quotes inside a quoted value stand for one quote, /qn is skipped, and EMPTY=
        // gives an empty string, which leaves four pairs.
        Dictionary<string, string> pairs = CommandLine.Parse("INSTALLDIR=\"C:\\Program Files\\Obrefen\" /qn NAME=\"say \"\"hi\"\"\" EMPTY= SILENT_INSTALL=true");

        Assert.Equal(@"C:\Program Files\Obrefen", pairs["INSTALLDIR"]);
        Assert.Equal("say \"hi\"", pairs["NAME"]);
        Assert.Equal("", pairs["EMPTY"]);
        Assert.Equal("true", pairs["SILENT_INSTALL"]);
        Assert.Equal(4, pairs.Count);
        Assert.Empty(CommandLine.Parse(""));
    }

    [Fact]
    public void VersionToLongOrdersEachPartAsANumber()
    {
        // Parts compare as numbers: 10.0 beats 6.1 and 5.0.54 beats 5.0.9, both of which a text
        // comparison gets wrong. A third part up to 65535 does not reach into the second part, and
        // a missing part counts as 0.
        Assert.True(Helpers.VersionToLong("10.0") > Helpers.VersionToLong("6.1"));
        Assert.True(Helpers.VersionToLong("5.0.54") > Helpers.VersionToLong("5.0.9"));
        Assert.True(Helpers.VersionToLong("6.1") > Helpers.VersionToLong("6.0.65535"));
        Assert.Equal(Helpers.VersionToLong("1.0"), Helpers.VersionToLong("1.0.0"));
    }

    [Fact]
    public void InstallStateWithLoggerParamsRoundTripsThroughXml()
    {
        // The null value and the & in the file name must both survive the XML round trip.
        IAppInstallState state = new IAppInstallState { InstallDir = @"C:\X", Sequence = IAppInstallState.InstallSequence.execute,
            LoggerParams = new SerializableDictionary<string, string>(new Dictionary<string, string> { { "LogFile", "a&b.html" }, { "Empty", null } }) };
        XmlSerializer serializer = new XmlSerializer(typeof(IAppInstallState));
        StringWriter xml = new StringWriter();
        serializer.Serialize(xml, state);

        IAppInstallState copy = (IAppInstallState)serializer.Deserialize(new StringReader(xml.ToString()));

        Assert.Equal(@"C:\X", copy.InstallDir);
        Assert.Equal(IAppInstallState.InstallSequence.execute, copy.Sequence);
        Assert.Equal("a&b.html", copy.LoggerParams["LogFile"]);
        Assert.Null(copy.LoggerParams["Empty"]);
        Assert.Equal(2, copy.LoggerParams.Count);
    }

    [Fact]
    public void StringTablesReturnTheTextOrTheMissingKey()
    {
        // Even after SetDefaultCulture(1031), the lookup returns the English text. A key with no
        // text comes back unchanged.
        Product.SetDefaultCulture(1031);

        Assert.Equal("Setup will upgrade the installed version of {0}. Do you want to continue?", Product.GetStringFromEnum("SDE_SETUP_WILL_PERFORM"));
        Assert.Equal("SDE_NO_SUCH_KEY", Product.GetStringFromEnum("SDE_NO_SUCH_KEY"));
        Assert.Equal("Yes", new TranslationStringResolver(1033).Resolve("SDE_YES"));
    }
}
