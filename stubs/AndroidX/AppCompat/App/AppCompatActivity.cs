// Stand-in for AndroidX.AppCompat.App.AppCompatActivity and AndroidX.Fragment.App.FragmentActivity: an activity
// with a support fragment manager.
using AndroidX.Fragment.App;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fragments;
        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager();
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : FragmentActivity
    {
    }
}
