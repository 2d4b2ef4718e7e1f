// Namespaces that the installer's files import (CustomActionDll/ExecuteSequence.cs imports
// FileTypes; PlatformCore's UIDriver.cs and Utilities.cs import IO, UIDriver.cs UI.Templates)
// without using a type from them. Each is declared by its NamespaceDoc class only.
namespace Obrefen.Installer.Platform.Core.FileTypes
{
    /// <summary>
    /// The installer platform's file types.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Obrefen.Installer.Platform.Core.IO
{
    /// <summary>
    /// The installer platform's file and folder helpers.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Obrefen.Installer.Platform.Core.UI.Templates
{
    /// <summary>
    /// Templates of the installer's screens.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}
