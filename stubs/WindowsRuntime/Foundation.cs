// Stand-in for Windows.Foundation of the Windows Runtime: the event handler type of the toast events.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
