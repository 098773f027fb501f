// Stand-in for Mono.Android's Java.Lang: the Java base object, CharSequence, String, Class and Exception.
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        /// <summary>
        /// Always IntPtr.Zero in this stub; in Mono.Android, Handle is the JNI reference to the
        /// object's Java peer.
        /// </summary>
        public System.IntPtr Handle => System.IntPtr.Zero;
        public void Dispose() { Dispose(true); }
        /// <summary>
        /// Empty here, so disposing releases nothing; Mono.Android's Dispose frees the Java peer's
        /// global reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    public interface ICharSequence : IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
        /// <summary>The characters [start, end) as a string (reachable without importing Java.Lang, as on a device).</summary>
        string SubSequence(int start, int end) => ToString().Substring(start, end - start);
    }

    public static class ICharSequenceExtensions
    {
        public static string SubSequence(this ICharSequence s, int start, int end) => s.ToString().Substring(start, end - start);
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value ?? ""; }
        public static string ValueOf(object value) => value?.ToString() ?? "null";
        public char CharAt(int index) => _value[index];
        public int Length() => _value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));
        public override string ToString() => _value;
        /// <summary>Java's hashCode: s[0]*31^(n-1) + ... + s[n-1], the same in every process.</summary>
        public override int GetHashCode() { int h = 0; foreach (char c in _value) h = unchecked(31 * h + c); return h; }
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Class : Object
    {
        public System.Type Type { get; }
        Class(System.Type type) { Type = type; }
        public static Class FromType(System.Type type) => new Class(type);
        public bool IsInstance(object o) => o != null && Type.IsInstanceOfType(o);
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
}
