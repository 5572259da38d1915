// Part of the plain game-engine stand-in: the deep copy behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies a hierarchy as the engine does: every object and component anew, then each script's
	/// serialized fields (public or [SerializeField], not [NonSerialized]) and every field of the
	/// engine's own components. Arrays, lists and [Serializable] types are copied deeply; a
	/// reference into the copied hierarchy points at its copy; other fields keep initial values.
	/// </summary>
	static class Cloner
	{
		static readonly object Skip = new object();

		internal static GameObject Clone(GameObject source, out Dictionary<object, object> map)
		{
			map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			}
			return copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
			{
				CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
			}
			if (!source.activeSelf) copy.SetActive(false);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType && !Serialized(f)) continue;
					object value = Copy(f.GetValue(from), map, engineType);
					if (value != Skip) f.SetValue(to, value);
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
		}

		static object Copy(object value, Dictionary<object, object> map, bool engineOwned)
		{
			// A null stays null here, even in a [Serializable] class field, where Unity's
			// serializer makes a new instance instead.
			if (value == null) return null;
			Type t = value.GetType();
			if (value is Material m && engineOwned) return new Material(m);
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			// Arrays of arrays and lists of lists are copied element by element here; Unity's
			// serializer does not serialize such nested collections.
			if (value is Array array)
			{
				Array result = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) result.SetValue(Copy(array.GetValue(i), map, engineOwned), i);
				return result;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList result = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) result.Add(Copy(item, map, engineOwned));
				return result;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false))
			{
				object result = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!Serialized(f)) continue;
					object v = Copy(f.GetValue(value), map, engineOwned);
					if (v != Skip) f.SetValue(result, v);
				}
				return result;
			}
			if (t.IsValueType) return value;
			return engineOwned ? value : Skip;
		}
	}
}
