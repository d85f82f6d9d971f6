// Stand-in for Unity's Instantiate (Unity engine internals): clones a GameObject hierarchy; serialized field values are copied and
// references to objects inside the cloned hierarchy point at their clones, as in Unity.
// Serialized, as Unity: public or [SerializeField] fields, not [NonSerialized], not delegates; values of primitive, string, enum,
// struct, UnityEngine.Object, [Serializable] class, array and List<T> types. For the stand-ins' own types (this assembly, e.g. NGUI)
// non-public fields are copied too, so their kept state survives a clone whichever way it is declared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject root = original as GameObject;
			if (root == null && original is Component) root = ((Component)original).gameObject;
			if (root == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = MakeTree(root, map);
			clone.name = root.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			if (place)
			{
				clone.transform.localPosition = position;
				clone.transform.localRotation = rotation;
			}
			Register(clone);
			Engine.ActiveChanged(clone, false);
			return original is GameObject ? (Object)clone : map[original];
		}

		static GameObject MakeTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false);
			go.selfActive = src.selfActive;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = go;
				if (c is Behaviour) ((Behaviour)cc).isEnabled = ((Behaviour)c).isEnabled;
				go.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.children)
			{
				if (child.destroyed) continue;
				GameObject cg = MakeTree(child.gameObject, map);
				cg.transform.parentT = go.transform;
				go.transform.children.Add(cg.transform);
			}
			return go;
		}

		static void Register(GameObject go)
		{
			Engine.Register(go);
			foreach (Transform t in go.transform.children) Register(t.gameObject);
		}

		static bool EngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && !EngineBase(t); t = t.BaseType)
			{
				bool ours = t.Assembly == typeof(Cloner).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!f.IsPublic && !ours && !f.IsDefined(typeof(SerializeField), true)) continue;
					object value;
					if (Copy(f.GetValue(src), f.FieldType, map, out value)) f.SetValue(dst, value);
				}
			}
		}

		// The copied value of a serialized field; false when Unity would not serialize that type.
		static bool Copy(object v, Type type, Dictionary<Object, Object> map, out object result)
		{
			result = v;
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object o = v as Object;
				Object mapped;
				if ((object)o != null && map != null && map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			if (type.IsValueType) return type.IsDefined(typeof(SerializableAttribute), false);
			if (v == null) return false;
			if (type.IsArray)
			{
				Array a = (Array)v;
				Type et = type.GetElementType();
				Array copy = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (!Copy(a.GetValue(i), et, map, out e)) return false;
					copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v)
				{
					object e;
					if (!Copy(item, et, map, out e)) return false;
					copy.Add(e);
				}
				result = copy;
				return true;
			}
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(type) && v.GetType() == type)
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(v, copy, map);
				result = copy;
				return true;
			}
			return false;
		}
	}
}
