// Stand-in for Unity's Instantiate: copies an object tree with its components' serialized fields;
// references inside the copy point into the copy, references outside it stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly Assembly stubs = typeof(Object).Assembly;

		public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldPositionStays)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CloneAsset();

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = null;
			EngineLoop.Build(() =>
			{
				copy = CopyTree(source, map);
				copy.name = source.name + "(Clone)";
				copy.dontDestroyOnLoad = false;
				foreach (var pair in map.ToList())
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
				if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			});
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name);
			map[source] = go;
			map[source.transform] = go.transform;
			go.tag = source.tag;
			go.layer = source.layer;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (!source.activeSelf) go.SetActive(false);
			foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
			{
				Component added = go.AddComponent(c.GetType());
				map[c] = added;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(from);
					if (Serialized(f) && (f.DeclaringType.Assembly == stubs || Copyable(value))) f.SetValue(to, CloneValue(value, map));
				}
		}

		// Unity copies serialized fields; the stand-ins' own components copy all of theirs.
		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) return false;
			if (f.DeclaringType.Assembly == stubs) return true;
			return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
		}

		// Unity's serializer leaves no serialized list, array, string or [Serializable] class field null
		internal static void FillDefaults(object target, int depth = 0)
		{
			if (depth > 7 || target.GetType().Assembly == stubs) return;
			for (Type t = target.GetType(); t != null && t.Assembly != stubs; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f) || f.GetValue(target) != null) continue;
					Type ft = f.FieldType;
					object value = null;
					if (ft == typeof(string)) value = "";
					else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
					else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						value = Activator.CreateInstance(ft);
						FillDefaults(value, depth + 1);
					}
					if (value != null) f.SetValue(target, value);
				}
		}

		// what Unity's serializer keeps: other references come back as the new component's own
		static bool Copyable(object value)
		{
			// Any list is copied here, even of a type Unity cannot serialize; Unity leaves such a
			// field as the new component's own.
			if (value == null || value is string || value is Object || value is Array || value is IList) return true;
			Type type = value.GetType();
			return type.IsValueType || type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && !(value is IDictionary);
		}

		static object CloneValue(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null: return null;
				case string _: return value;
				case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
				case Array a:
					{
						Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
						for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
						return copy;
					}
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					{
						var copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in list) copy.Add(CloneValue(item, map));
						return copy;
					}
			}
			Type type = value.GetType();
			if (type.IsValueType || !type.IsSerializable || typeof(Delegate).IsAssignableFrom(type) || value is IDictionary) return value;
			// The copy keeps the value's runtime type; Unity, without SerializeReference,
			// serializes by the field's declared type, so a derived instance comes back as the
			// base type.
			object clone = Activator.CreateInstance(type, true);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized) f.SetValue(clone, CloneValue(f.GetValue(value), map));
			return clone;
		}
	}
}
