/*
 * Integer outcome codes that bootstrapper methods return: stop, continue without installing, or
 * install.
 */
namespace CustomActionDll.Bootstrapper
{
    public class Results
    {
        public static int END_INSTALL = 0;
        public static int CONTINUE_NO_INSTALL = 1;
        public static int INSTALL_PRODUCT = 2;
    }
}
