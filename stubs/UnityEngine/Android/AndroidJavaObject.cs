// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable, AndroidJavaException):
// the Java class is the C# stand-in type whose full name is the Java name ($ -> +), members are reached by name and argument count.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal readonly Type type;
        internal readonly object instance;
        private readonly string javaName;

        public AndroidJavaObject(string className, params object[] args)
        {
            javaName = className;
            type = FindType(className);
            args = Unwrap(args);
            ConstructorInfo ctor = Pick(type.GetConstructors(), args);
            if (ctor == null)
                throw new AndroidJavaException("java.lang.NoSuchMethodError: no <init> with " + args.Length + " arguments in class L" + className.Replace('.', '/') + ";");
            instance = Invoke(() => ctor.Invoke(Convert(ctor.GetParameters(), args)));
        }

        internal AndroidJavaObject(object instance)
        {
            this.instance = instance;
            type = instance.GetType();
            javaName = type.FullName.Replace('+', '$');
        }

        protected AndroidJavaObject(string className, bool isClass)
        {
            javaName = className;
            type = FindType(className);
        }

        public void Call(string methodName, params object[] args) { CallMethod(false, methodName, args); }
        public T Call<T>(string methodName, params object[] args) => Result<T>(CallMethod(false, methodName, args));
        public void CallStatic(string methodName, params object[] args) { CallMethod(true, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) => Result<T>(CallMethod(true, methodName, args));
        public T Get<T>(string fieldName) => Result<T>(GetMember(false, fieldName));
        public T GetStatic<T>(string fieldName) => Result<T>(GetMember(true, fieldName));
        public void Set<T>(string fieldName, T val) { SetMember(false, fieldName, val); }
        public void SetStatic<T>(string fieldName, T val) { SetMember(true, fieldName, val); }
        /// <summary>
        /// Dispose does nothing in this stub, while Unity's Dispose releases the JNI reference to
        /// the Java object.
        /// </summary>
        public void Dispose() { }

        private static Type FindType(string className)
        {
            string name = className.Replace('/', '.').Replace('$', '+');
            lock (types)
            {
                Type found;
                if (types.TryGetValue(name, out found)) return found;
                found = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
                if (found == null)
                {
                    try { found = Assembly.Load("Sdks").GetType(name); } catch (Exception) { }
                }
                if (found == null)
                    throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
                types[name] = found;
                return found;
            }
        }

        private BindingFlags Flags(bool isStatic)
        {
            if (!isStatic && instance == null)
                throw new AndroidJavaException("java.lang.NullPointerException: instance member on class " + javaName);
            // Only public members are found here, while JNI calls through Unity reach private and
            // protected Java members as well.
            return BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.FlattenHierarchy;
        }

        private object CallMethod(bool isStatic, string methodName, object[] args)
        {
            args = Unwrap(args ?? new object[0]);
            MethodInfo method = Pick(type.GetMethods(Flags(isStatic)).Where(m => m.Name == methodName), args);
            if (method == null)
                throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (isStatic ? "static " : "") + "method with name='" + methodName
                    + "' and " + args.Length + " arguments in class L" + javaName.Replace('.', '/') + ";");
            return Invoke(() => method.Invoke(isStatic ? null : instance, Convert(method.GetParameters(), args)));
        }

        private object GetMember(bool isStatic, string name)
        {
            BindingFlags flags = Flags(isStatic);
            object target = isStatic ? null : instance;
            FieldInfo field = type.GetField(name, flags);
            if (field != null) return field.GetValue(target);
            PropertyInfo prop = type.GetProperty(name, flags);
            if (prop != null && prop.CanRead) return Invoke(() => prop.GetValue(target));
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no " + (isStatic ? "static " : "") + "field with name='" + name + "' in class L" + javaName.Replace('.', '/') + ";");
        }

        private void SetMember(bool isStatic, string name, object val)
        {
            BindingFlags flags = Flags(isStatic);
            object target = isStatic ? null : instance;
            val = Unwrap(new[] { val })[0];
            FieldInfo field = type.GetField(name, flags);
            if (field != null && !field.IsInitOnly) { field.SetValue(target, ConvertOne(field.FieldType, val)); return; }
            PropertyInfo prop = type.GetProperty(name, flags);
            if (prop != null && prop.CanWrite) { Invoke(() => { prop.SetValue(target, ConvertOne(prop.PropertyType, val)); return null; }); return; }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no writable " + (isStatic ? "static " : "") + "field with name='" + name + "' in class L" + javaName.Replace('.', '/') + ";");
        }

        // A Java exception thrown by the stand-in reaches C# as an AndroidJavaException, as it does through JNI.
        private static object Invoke(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException;
                if (inner is AndroidJavaException) ExceptionDispatchInfo.Capture(inner).Throw();
                throw new AndroidJavaException(inner.GetType().FullName + ": " + inner.Message, inner);
            }
        }

        private static object[] Unwrap(object[] args) =>
            args.Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray();

        /// <summary>
        /// If no candidate's parameter types fit the arguments, this stub falls back to the first
        /// member with the same argument count. Unity matches a Java signature built from the
        /// argument types and throws NoSuchMethodError when none matches.
        /// </summary>
        private static T Pick<T>(IEnumerable<T> candidates, object[] args) where T : MethodBase
        {
            List<T> sameCount = candidates.Where(m => m.GetParameters().Length == args.Length).ToList();
            return sameCount.FirstOrDefault(m => m.GetParameters().Select((p, i) => Fits(p.ParameterType, args[i])).All(b => b))
                ?? sameCount.FirstOrDefault();
        }

        private static bool Fits(Type t, object arg) =>
            arg == null ? !t.IsValueType : t.IsInstanceOfType(arg) || (IsNumber(t) && IsNumber(arg.GetType())) || (typeof(Delegate).IsAssignableFrom(t) && arg is Delegate);

        private static bool IsNumber(Type t) => t.IsPrimitive && t != typeof(bool) && t != typeof(char);

        private static object[] Convert(ParameterInfo[] ps, object[] args) => ps.Select((p, i) => ConvertOne(p.ParameterType, args[i])).ToArray();

        private static object ConvertOne(Type t, object arg)
        {
            if (arg == null || t.IsInstanceOfType(arg)) return arg;
            if (arg is Delegate d && typeof(Delegate).IsAssignableFrom(t)) return Delegate.CreateDelegate(t, d, "Invoke");
            return System.Convert.ChangeType(arg, Nullable.GetUnderlyingType(t) ?? t);
        }

        private static T Result<T>(object value)
        {
            if (value == null) return default(T);
            if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value);
            if (value is T t) return t;
            if (typeof(T) == typeof(string)) return (T)(object)value.ToString();
            return (T)System.Convert.ChangeType(value, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
