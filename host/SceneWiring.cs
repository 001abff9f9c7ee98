using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Stands in for what a Unity scene file holds: objects are made inactive, their components added, the serialized
	/// fields filled as the editor would leave them (strings empty, arrays and lists empty, curves empty, [Serializable] classes,
	/// structs and list entries filled in turn (no object made for a list entry); a reference to one of the game's classes goes to the object of that type put in the scene,
	/// other references, within depth, to a child object of their own; a manager, a class that keeps its one instance in
	/// a static, is never made for a field; a field the scene leaves empty stays so), and only then switched on, so
	/// Awake sees its fields set.
	/// </summary>
	public static class SceneWiring
	{
		static readonly HashSet<UnityEngine.Object> sMadeForFields = new HashSet<UnityEngine.Object>();
		// While a prefab is filled, its own tree is what its fields link to (a prefab never links a scene's object).
		static Transform sPrefab;
		// The fields the opening scene leaves empty.
		static HashSet<KeyValuePair<object, string>> sLeft = new HashSet<KeyValuePair<object, string>>();

		/// <summary>Fills the fields that a prefab file leaves unset by the same rules, within the prefab's own tree.</summary>
		public static void WirePrefab(GameObject prefab)
		{
			sPrefab = prefab.transform;
			try
			{
				foreach (Component component in prefab.GetComponentsInChildren<Component>(true))
					if (!(component is Transform))
						Wire(component, 2);
			}
			finally
			{
				sPrefab = null;
			}
		}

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

		/// <summary>
		/// Loads a scene: build adds the scene's objects (Add) under an inactive holder, every object is wired (a field
		/// finds the scene's object of its type whichever order they were added in), then the objects are taken out as root
		/// objects of the scene one after the other in the order added, which switches them on (Awake, OnEnable).
		/// An Awake finds the objects added before its own, so objects that others look up come first.
		/// </summary>
		public static void Open(string sceneName, Action<Scene> build)
		{
			Scene scene = new Scene(sceneName);
			build(scene);
			sLeft = scene.mLeft;
			try
			{
				foreach (KeyValuePair<Component, int> part in scene.mParts)
					Wire(part.Key, part.Value);
			}
			finally
			{
				sLeft = new HashSet<KeyValuePair<object, string>>();
			}
			List<Transform> roots = new List<Transform>();
			foreach (Transform child in scene.mHolder.GetComponentsInChildren<Transform>(true))
				if (child.parent == scene.mHolder.transform)
					roots.Add(child);
			foreach (Transform root in roots)
				root.SetParent(null, true);
			UnityEngine.Object.Destroy(scene.mHolder);
		}

		/// <summary>The objects of one scene while it is being built.</summary>
		public class Scene
		{
			internal readonly GameObject mHolder;
			internal readonly List<KeyValuePair<Component, int>> mParts = new List<KeyValuePair<Component, int>>();
			internal readonly HashSet<KeyValuePair<object, string>> mLeft = new HashSet<KeyValuePair<object, string>>();

			internal Scene(string name)
			{
				mHolder = new GameObject(name);
				mHolder.SetActive(false);
			}

			/// <summary>An object of the scene with the component T, under parent (or at the top); its serialized fields
			/// that are still unset when the scene opens are filled to depth.</summary>
			public T Add<T>(string name, Transform parent = null, int depth = 2) where T : Component
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(parent != null ? parent : mHolder.transform, false);
				T component = go.AddComponent<T>();
				mParts.Add(new KeyValuePair<Component, int>(component, depth));
				return component;
			}

			/// <summary>Leaves a field of a scene object empty, as the editor left it (the code fills it itself).</summary>
			public void Leave(Component component, string field)
			{
				mLeft.Add(new KeyValuePair<object, string>(component, field));
			}
		}

		/// <summary>Fills the serialized fields of a component that are still unset.</summary>
		public static void Wire(Component component, int depth)
		{
			WireFields(component, component.GetType(), component.transform, depth, 0);
		}

		/// <summary>Fills the unset serialized fields of target (a component, or a [Serializable] class or struct the
		/// editor keeps inside one, whose own fields it fills too); returns target (a struct is a copy).</summary>
		static object WireFields(object target, Type targetType, Transform at, int depth, int nesting, bool entry = false)
		{
			for (Type type = targetType; type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || field.IsNotSerialized || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
						|| sLeft.Contains(new KeyValuePair<object, string>(target, field.Name)) || PrefabFile.LeftEmpty(target, field.Name))
						continue;
					object value = field.GetValue(target);
					if (value == null)
					{
						value = Default(field.FieldType, field.Name, at, depth, entry);
						if (value != null)
							field.SetValue(target, value);
					}
					Type fieldType = field.FieldType;
					// The entries of a list that the scene gives are filled in turn; no object is made for an entry's
					// references (the scene links those it needs).
					if (value is IList && nesting < 3 && fieldType.IsGenericType && fieldType.GetGenericArguments()[0].IsSerializable && fieldType.GetGenericArguments()[0].IsClass
						&& fieldType.GetGenericArguments()[0].Assembly != typeof(GameObject).Assembly && fieldType.GetGenericArguments()[0].Assembly != typeof(object).Assembly)
						foreach (object item in (IList)value)
							if (item != null)
								WireFields(item, item.GetType(), at, depth, nesting + 1, true);
					if (value != null && nesting < 3 && fieldType.IsSerializable && !fieldType.IsPrimitive && !fieldType.IsEnum
						&& fieldType != typeof(string) && !typeof(IList).IsAssignableFrom(fieldType) && !typeof(UnityEngine.Object).IsAssignableFrom(fieldType)
						&& fieldType.Assembly != typeof(GameObject).Assembly && fieldType.Assembly != typeof(object).Assembly)
						field.SetValue(target, WireFields(value, fieldType, at, depth, nesting + 1, entry));
				}
			}
			return target;
		}

		static bool IsManager(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (field.FieldType == type)
						return true;
				if (t.IsGenericType && t.GetGenericArguments()[0] == type)
					return true;
			}
			return false;
		}

		static object Default(Type type, string name, Transform parent, int depth, bool entry)
		{
			if (type == typeof(string))
				return string.Empty;
			if (type == typeof(AnimationCurve))
				return new AnimationCurve();
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && typeof(IList).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			// Below depth no new component is made: objects already in the scene are linked, plain objects made.
			// The editor keeps a [Serializable] plain class as an object of its own.
			if (type.IsClass && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null && !type.IsAbstract)
				return Activator.CreateInstance(type);
			if (entry && (type == typeof(GameObject) || type == typeof(Transform)))
				return null;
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
				// A scene links one of the game's objects (a manager, a panel) from many places: one of that type put in
				// the scene (switched on or not, not one made for another field) is the one referred to. Engine and widget
				// parts (the game's CGWidget too) are each their own.
				if (type.Assembly != typeof(GameObject).Assembly && !typeof(CGWidget).IsAssignableFrom(type))
					foreach (UnityEngine.Object existing in sPrefab != null ? sPrefab.GetComponentsInChildren(type, true) : Resources.FindObjectsOfTypeAll(type))
						if (!sMadeForFields.Contains(existing))
							return existing;
				// Nor does a field get a manager of its own (a class that keeps its one instance in a static, other than a
				// panel of the UI tree): that one is in the scene or absent.
				if (depth <= 0 || entry || (type.Assembly != typeof(GameObject).Assembly && IsManager(type) && !typeof(GuiPanel).IsAssignableFrom(type)))
					return null;
				GameObject child = new GameObject(name);
				child.SetActive(false);
				child.transform.SetParent(parent, false);
				Component component = child.AddComponent(type);
				sMadeForFields.Add(component);
				Wire(component, depth - 1);
				child.SetActive(true);
				return component;
			}
			return null;
		}
	}
}
