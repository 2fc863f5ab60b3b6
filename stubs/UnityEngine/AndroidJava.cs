// Stand-in for UnityEngine.AndroidJavaClass, AndroidJavaObject and AndroidJavaRunnable: there is
// no JVM, so calls go to C# stand-ins of the Java classes, found by Java class name (a class
// marked [AndroidJavaStandIn("java.class.Name")]). Java methods and fields are the stand-in's
// members of the same name; a returned object comes back as an AndroidJavaObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	/// <summary>Marks a C# class as the stand-in of the Java class of this name.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AndroidJavaStandInAttribute : Attribute
	{
		public readonly string ClassName;

		public AndroidJavaStandInAttribute(string className) { ClassName = className; }
	}

	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, Type> standIns = new Dictionary<string, Type>();

		protected string className;
		readonly object instance;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			instance = Activator.CreateInstance(StandIn(className), args);
		}

		/// <summary>A class, for its static members; the stand-in is looked up at the first call.</summary>
		protected AndroidJavaObject()
		{
		}

		AndroidJavaObject(object instance)
		{
			this.className = instance.GetType().FullName;
			this.instance = instance;
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Convert<T>(Invoke(methodName, args));
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Convert<T>(Invoke(methodName, args));
		}

		public T GetStatic<T>(string fieldName)
		{
			return Get<T>(fieldName);
		}

		public T Get<T>(string fieldName)
		{
			var type = instance != null ? instance.GetType() : StandIn(className);
			var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
			if (field == null)
			{
				throw new MissingFieldException(className, fieldName);
			}
			return Convert<T>(field.GetValue(instance));
		}

		public void Dispose()
		{
		}

		object Invoke(string methodName, object[] args)
		{
			var type = instance != null ? instance.GetType() : StandIn(className);
			var flags = BindingFlags.Public | (instance != null ? BindingFlags.Instance : BindingFlags.Static);
			var method = type.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null)
			{
				throw new MissingMethodException(className, methodName);
			}
			return method.Invoke(instance, args);
		}

		static T Convert<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)(value == null ? null : new AndroidJavaObject(value));
			}
			return (T)value;
		}

		static Type StandIn(string className)
		{
			lock (standIns)
			{
				Type type;
				if (!standIns.TryGetValue(className, out type))
				{
					type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
						.FirstOrDefault(t => t.GetCustomAttributes<AndroidJavaStandInAttribute>().Any(s => s.ClassName == className));
					if (type == null)
					{
						throw new Exception("java.lang.ClassNotFoundException: " + className + " (no stand-in)");
					}
					standIns[className] = type;
				}
				return type;
			}
		}

		static IEnumerable<Type> LoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			this.className = className;
		}
	}
}
