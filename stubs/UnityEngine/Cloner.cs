// Instantiate's work: clones an object tree with its components' serialized fields (public or
// [SerializeField], not [NonSerialized]); references inside the cloned tree point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(go, map);
			clone.name = go.name + "(Clone)";
			foreach (var pair in map.ToArray())
			{
				if (pair.Key is Component && pair.Key.GetType() != typeof(Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
			if (clone.activeInHierarchy) clone.transform.HierarchyActiveChanged(true);
			return map[original];
		}

		static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(original.name) { tag = original.tag, layer = original.layer };
			map[original] = clone;
			clone.SetActive(original.activeSelf);
			var t = original.transform;
			if (t.GetType() != typeof(Transform)) clone.AddComponentInternal(t.GetType());
			map[t] = clone.transform;
			clone.transform.localPosition = t.localPosition;
			clone.transform.localRotation = t.localRotation;
			clone.transform.localScale = t.localScale;
			foreach (var c in original.components.Where(c => !(c is Transform)))
			{
				var copy = clone.AddComponentInternal(c.GetType());
				map[c] = copy;
				var behaviour = c as Behaviour;
				if (behaviour != null) ((Behaviour)copy).enabled = behaviour.enabled;
			}
			foreach (var child in t.children)
			{
				var childClone = CloneTree(child.gameObject, map);
				childClone.transform.DetachFromParent();
				childClone.transform.AttachForClone(clone.transform);
			}
			return clone;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (; type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
			{
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
				}
			}
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(from.GetType()))
			{
				object value;
				if (TryCopy(f.GetValue(from), f.FieldType, map, out value)) f.SetValue(to, value);
			}
		}

		static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
		{
			copy = value;
			// A null field stays null and a struct is copied whole, with any object references
			// inside it still pointing at the originals. Unity's serializer instead gives a null
			// list, array or serializable class field a new empty value, and it remaps references
			// inside serializable structs to the clones.
			if (value == null || value is string || type.IsValueType) return true;
			var obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				if (map.TryGetValue(obj, out mapped)) copy = mapped;
				return true;
			}
			if (type.IsArray)
			{
				var array = (Array)value;
				var result = Array.CreateInstance(type.GetElementType(), array.Length);
				for (var i = 0; i < array.Length; i++)
				{
					object element;
					if (!TryCopy(array.GetValue(i), type.GetElementType(), map, out element)) return false;
					result.SetValue(element, i);
				}
				copy = result;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value)
				{
					object element;
					if (!TryCopy(item, type.GetGenericArguments()[0], map, out element)) return false;
					list.Add(element);
				}
				copy = list;
				return true;
			}
			if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return true;
			}
			return false;
		}
	}
}
