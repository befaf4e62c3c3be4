// Stand-in for Unity's bridge to Android's Java classes (UnityEngine.AndroidJavaClass and
// AndroidJavaObject): a Java class name resolves to the stubs/ class of the same full name. Not Unity.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal readonly object instance;
		internal AndroidJavaObject(object instance) { this.instance = instance; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly Type type;

		public AndroidJavaClass(string className) : base(null)
		{
			type = typeof(AndroidJavaClass).Assembly.GetType(className) ?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }

		public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Call(methodName, args)); }

		public T GetStatic<T>(string fieldName)
		{
			var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static) ?? throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
			return Wrap<T>(field.GetValue(null));
		}

		object Call(string name, object[] args)
		{
			// Takes the first public static method with this name and argument count, whereas
			// Unity resolves the Java method by a signature built from the arguments' types.
			var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
				?? throw new AndroidJavaException("java.lang.NoSuchMethodError: " + name);
			try
			{
				return method.Invoke(null, args.Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray());
			}
			catch (TargetInvocationException e)
			{
				throw new AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}

		static T Wrap<T>(object value)
		{
			if (value != null && typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value);
			return (T)value;
		}
	}

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}
}
