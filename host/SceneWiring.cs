using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Stands in for what a Unity scene file holds: objects are made inactive, their components added, the serialized
	/// fields filled as the editor would leave them (strings empty, arrays and lists empty, references to components and
	/// objects given a child object of their own), and only then switched on, so Awake sees its fields set.
	/// </summary>
	public static class SceneWiring
	{
		public static T Create<T>(string name, Transform parent = null, int depth = 2) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null)
				go.transform.SetParent(parent, false);
			T component = go.AddComponent<T>();
			Wire(component, depth);
			go.SetActive(true);
			return component;
		}

		/// <summary>Fills the serialized fields of a component that are still unset.</summary>
		public static void Wire(Component component, int depth)
		{
			for (Type type = component.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || field.IsNotSerialized || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
						continue;
					if (field.GetValue(component) != null)
						continue;
					object value = Default(field.FieldType, field.Name, component.transform, depth);
					if (value != null)
						field.SetValue(component, value);
				}
			}
		}

		static object Default(Type type, string name, Transform parent, int depth)
		{
			if (type == typeof(string))
				return string.Empty;
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && typeof(IList).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			if (depth <= 0)
				return null;
			// The editor keeps a [Serializable] plain class as an object of its own.
			if (type.IsClass && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null && !type.IsAbstract)
				return Activator.CreateInstance(type);
			if (type == typeof(GameObject))
			{
				GameObject child = new GameObject(name);
				child.transform.SetParent(parent, false);
				return child;
			}
			if (type == typeof(Transform))
			{
				GameObject child = new GameObject(name);
				child.transform.SetParent(parent, false);
				return child.transform;
			}
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour))
			{
				// A scene links one object from many places: a manager already in the scene is the one referred to.
				UnityEngine.Object existing = UnityEngine.Object.FindObjectOfType(type);
				if (existing != null)
					return existing;
				GameObject child = new GameObject(name);
				child.SetActive(false);
				child.transform.SetParent(parent, false);
				Component component = child.AddComponent(type);
				Wire(component, depth - 1);
				child.SetActive(true);
				return component;
			}
			return null;
		}
	}
}
