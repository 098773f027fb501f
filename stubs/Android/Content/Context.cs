// Stand-in for Mono.Android's Android.Content.Context: the app's handle on the device.
namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
    }
}
