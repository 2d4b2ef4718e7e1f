/*
 * Three static methods take an upgrade code; each one ignores the argument and returns 0, reading
 * and changing no state.
 */
namespace CustomActionDll.Bootstrapper
{
    class InstalledByUs
    {
        public static int SetInstalledByUs(string upgradeCode)
        {
            return 0;
        }
        public static int IsInstalledByUs(string upgradeCode)
        {
            return 0;
        }
        public static int RemoveInstalledByUs(string upgradeCode)
        {
            return 0;
        }
    }
}
