// Stand-in for Mono.Android, the Android API as .NET sees it (Android.*, Java.*, AndroidX.*), for running the
// Android head (WelriVik.Droid) on a machine with no Android. Only the members that the head, the other stand-ins and
// the host (stubs/DroidHost) call are here, each doing its work in plain .NET: the phone's storage is a folder, the
// main thread is a Looper run by the host, and what Android itself would do (start activities, deliver broadcasts and
// tags, show dialogs) goes through Android.App.Instrumentation, which the host sets.
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
    /// <summary>Base of every Android object.</summary>
    public class Object
    {
        /// <summary>The object's runtime class, for Java reflection.</summary>
        public Class Class => new Class(GetType());
    }

    public interface ICharSequence
    {
        string ToString();
    }

    /// <summary>Java reflection over the stand-in types: a Java method name (removeBond) finds the .NET
    /// member of the same name in any case (RemoveBond), public or not.</summary>
    public sealed class Class : Object
    {
        readonly Type _type;

        internal Class(Type type) { _type = type; }

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            int count = parameterTypes?.Length ?? 0;
            MethodInfo method = _type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == count);
            if (method == null) throw new MissingMethodException(_type.FullName, name);
            return new Reflect.Method(method);
        }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Java.Lang.Object
    {
        readonly MethodInfo _method;

        internal Method(MethodInfo method) { _method = method; }

        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
        {
            return _method.Invoke(obj, args ?? new object[0]) as Java.Lang.Object;
        }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid _value;

        UUID(Guid value) { _value = value; }

        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public override string ToString() => _value.ToString();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}
