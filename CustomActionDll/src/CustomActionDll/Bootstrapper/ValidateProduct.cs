/*
 * Declares an empty public class with no members.
 */
namespace CustomActionDll.Bootstrapper
{
    public class ValidateProduct
    {
    }
}
