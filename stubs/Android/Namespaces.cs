// Stand-in for Mono.Android namespaces the app names in usings only: one plain type of each so the usings resolve.
namespace Android.Webkit { public class MimeTypeMap : Java.Lang.Object { } }
namespace Android.Transitions { public class TransitionManager : Java.Lang.Object { } }
namespace Android.Hardware.Fingerprints { public sealed class FingerprintManager : Java.Lang.Object { } }
namespace Android.Database { public interface ICursor { } }
