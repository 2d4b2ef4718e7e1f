/// <summary>
/// Static class to contain variables set by the WiX project at build time.
/// Used when the product is being built by Visual Studio directly.
/// </summary>
public static class WXIDefinitions
{

    /// <summary>
    /// used to set variables in the bootstrapper session from
    /// values defined in the WiX project.
    /// </summary>
    public static void Run()
    {
        // Each line writes a fixed string into the shared bootstrapper property store, so these
        // values exist without the WiX build; ExecuteSequence reads PRODUCTNAME from this same
        // store for its install failure message.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["PRODUCTNAME"] = "Obrefen Workplace Cloud Client";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["SAFEPRODUCTNAME"] = "Obrefen Workplace Cloud Client";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["PRODUCTSHORTNAME"] = "XVP";
        // Version values are plain strings, and nothing here checks their format.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["PRODUCTVERSION"] = "5.0.54";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["DB_DELTAVERSION"] = "1.0.0";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["DB_DELTAVERSION2"] = "1.0.0";
        // A condition expression over OS version fields, stored as text; Run does not parse or
        // check it, so a typo only shows where it is evaluated.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["OSCONDITIONS"] = "XI_OS_VER_MAJORVERSION(6, VER_GREATER) | (XI_OS_VER_MAJORVERSION(6, VER_EQUAL) & ((XI_OS_VER_MINORVERSION(1, VER_GREATER) & !(XI_OS_VER_MINORVERSION(2, VER_EQUAL) && XI_OS_VER_PRODUCT_TYPE(VER_NT_WORKSTATION, VER_EQUAL))) | (XI_OS_VER_MINORVERSION(1, VER_EQUAL) & (XI_OS_VER_SERVICEPACKMAJOR(1, VER_GREATER_EQUAL) | XI_OS_VER_PRODUCT_TYPE(VER_NT_SERVER, VER_EQUAL)))))";
        // Numeric settings are stored as strings too, so readers must parse them.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["MINIMUMDOTNET"] = "45";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["INCLUDEDOTNET"] = "1";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["SETUPEXENAME"] = "Setup.exe";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["FILEDESCRIPTION"] = "File description";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["SETUPPRODUCTVERSION"] = "1.0.1";
        // Holds the same version as SETUPPRODUCTVERSION, written with commas instead of dots; the
        // two must change together.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["SETUPPRODUCTVERSIONC"] = "1,0,1";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["COPYRIGHT"] = "Copyright (C) 2016";
        // PLATFORM stays x86, but INSTALLERCOMPONENTS and PROGRAMFILESFOLDERNAME are each written
        // twice below, and only the later x64 value survives Run.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["PLATFORM"] = "x86";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["INSTALLERCOMPONENTS"] = "x86ProductComponents";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["PROGRAMFILESFOLDERNAME"] = "ProgramFilesFolder";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["INSTALLERCOMPONENTS"] = "x64ProductComponents";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["PROGRAMFILESFOLDERNAME"] = "ProgramFiles64Folder";
        // Four writes to one key: once Run finishes, only the last one, the x64 Debug path,
        // remains.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["CADLLSOURCEPATH"] = "..\\CustomActionDll\\bin\\x86\\Release\\CustomActions.CA.dll";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["CADLLSOURCEPATH"] = "..\\CustomActionDll\\bin\\x86\\Debug\\CustomActions.CA.dll";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["CADLLSOURCEPATH"] = "..\\CustomActionDll\\bin\\x64\\Release\\CustomActions.CA.dll";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["CADLLSOURCEPATH"] = "..\\CustomActionDll\\bin\\x64\\Debug\\CustomActions.CA.dll";
        // A comma-and-space separated list of language codes; a reader splitting on commas must
        // trim the spaces.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["LANGUAGECODES"] = "1033, 1031, 1034, 1036, 1040, 1046, 1049, 1043, 1044, 1029, 1045, 1038, 1055, 1048, 1035, 1027, 1030, 1025, 1032, 1053";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["MSINAME"] = "MSITemplate.msi";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["MANAGEDCUSTOMACTIONSDLLNAME"] = "CustomActions.dll";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["PROGRESSBARSHOWN"] = "all";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["DEFAULTINSTALLDIR"] = "";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["INCLUDEUPDATER"] = "0";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["ICONFILE"] = "..\\Bootstrapper\\Bootstrapper.ico";
        // UPGRADECODE keeps its braces while SETPRODUCTCODE has none, so code using either must
        // allow for the form it holds.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["UPGRADECODE"] = "{574537D1-BEA4-4A46-94CA-1EFB8BCBFA4F}";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["SETPRODUCTCODE"] = "CC85A0A1-B844-49CA-86B7-A5BE3A50EDA3";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["MANUFACTURER"] = "Obrefen";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["PRODUCTACRONYM"] = "VIRTUALPRINT";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["PRODUCTCODENAME"] = "SOFTAIL";
        // These source folders are relative paths with .. steps, so where they point depends on
        // the folder they are resolved from.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["X86SOURCEINSTALLDIR"] = "..\\Source\\x86\\en\\";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["X64SOURCEINSTALLDIR"] = "..\\Source\\x64\\en\\";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["SUPPORTFILES"] = "..\\Source\\SupportFiles\\en\\";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["SHOWSPLASHSCREEN"] = "true";
        // The wait values are strings with no unit given here, and readers must parse them.
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["BSEXTRACTIONSTARTWAIT"] = "1500";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["BSEXTRACTIONENDWAIT"] = "2500";
        CustomActionDll.Bootstrapper.BootstrapperState.bssession["BSUNINSTALLMAINPRODUCT"] = "0";
    }
}
