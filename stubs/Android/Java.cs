// Stand-in for the Android framework (written from the app's calls): the Java base types.
using System;

namespace Java.Lang
{
    public class Object
    {
    }

    public class Runnable : Object
    {
        /// <summary>
        /// The action is dropped, unlike Xamarin's Runnable, which calls it from Run.
        /// </summary>
        public Runnable(Action action) { }
    }

    public interface ICharSequence
    {
        int Length();
        char CharAt(int index);
    }

    public class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) { this.value = value ?? ""; }

        public int Length() { return value.Length; }
        public char CharAt(int index) { return value[index]; }
        public override string ToString() { return value; }
        public override bool Equals(object obj) { return obj != null && obj.ToString() == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
    }

    public class Exception : System.Exception
    {
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public static Locale Default { get { return new Locale(); } }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        public string AbsolutePath { get; }
    }
}
