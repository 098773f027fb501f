// Stand-in for Mono.Android's Android.Runtime: the binding attributes the app's code carries.
using System;

namespace Android.Runtime
{
    /// <summary>Marks a parameter or return value as a bound Java enum.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}
