// Stand-in for Unity's serializer: Instantiate's copy of an object tree, and the placeholder filling
// of serialized fields (engine stand-in, not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serializer
	{
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				// Copies every field shallowly, so fields holding references share them with the
				// original, where Unity's Instantiate copies the serialized data.
				Object asset = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				asset._id = Object.NextId();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			GameObject root;
			Player._loading++;
			try {
				root = CopyTree(src, null, map, sources);
				root.name = src.name + "(Clone)";
				foreach (Component c in sources)
					CopyFields(c, (Component)map[c], map);
				Transform t = root.transform;
				if (parent != null)
					t.SetParent(parent, false);
				if (position.HasValue) {
					t.position = position.Value;
					t.rotation = rotation.Value;
				} else if (parent == null || worldPositionStays) {
					t.position = src.transform.position;
					t.rotation = src.transform.rotation;
				}
				Player.RefreshTree(root);
			} finally {
				Player._loading--;
			}
			Player.WakePending();
			return original is Component ? map[original] : root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject dst = new GameObject(src.name);
			dst._activeSelf = src._activeSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.hideFlags = src.hideFlags;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null) {
				dst._transform._parent = parent;
				parent._children.Add(dst._transform);
			}
			foreach (Component c in src._components.ToArray()) {
				if (c is Transform || c._dead)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = dst;
				if (c is Behaviour)
					((Behaviour)copy)._enabled = ((Behaviour)c)._enabled;
				dst._components.Add(copy);
				Player.Register(copy);
				map[c] = copy;
				sources.Add(c);
			}
			foreach (Transform child in src.transform._children.ToArray())
				CopyTree(child.gameObject, dst.transform, map, sources);
			return dst;
		}

		// Fields declared by the engine stand-in's own components are all copied (they stand for native
		// state); the game's fields as Unity's serializer does: serialized ones only, deep.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || Serialized(f) && UnityType(f.FieldType, true))
						f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a game [Serializable] class stays null in the copy; Unity's
			// serializer has no null for such classes and gives the copy a new instance.
			if (v == null)
				return null;
			Object o = v as Object;
			if (o != null) {
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : o;
			}
			Type t = v.GetType();
			// A game [Serializable] struct is kept whole, so object references inside it still
			// point into the original tree, where Unity points them at the copies.
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType)
				return v;
			Array a = v as Array;
			if (a != null && a.Rank == 1) {
				Array b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					b.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					list.Add(CopyValue(e, map, depth));
				return list;
			}
			// Past 7 levels the same instance is shared instead of copied, where Unity's
			// serializer stops at 10 levels.
			if (UnityType(t, false) && depth < 7) {
				object copy = New(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (Serialized(f) && UnityType(f.FieldType, true))
							f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		// A type Unity's serializer keeps: primitives, enums, strings, object references, Unity's structs,
		// the game's [Serializable] classes and structs, and one-dimensional arrays and List<> of these.
		static bool UnityType(Type t, bool collections)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (collections && t.IsArray && t.GetArrayRank() == 1)
				return UnityType(t.GetElementType(), false);
			if (collections && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return UnityType(t.GetGenericArguments()[0], false);
			bool game = t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
			if (t.IsValueType)
				return t.Namespace == "UnityEngine" || game;
			return t.IsClass && game && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object New(Type t)
		{
			ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ci != null ? ci.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static void Placeholder(GameObject go)
		{
			Player._loading++;
			try {
				Fill(go, 2);
			} finally {
				Player._loading--;
			}
			Player.WakePending();
		}

		static void Fill(GameObject go, int depth)
		{
			foreach (Component c in go._components.ToArray()) {
				if (!(c is MonoBehaviour))
					continue;
				for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (Serialized(f) && f.GetValue(c) == null) {
							object v = FillValue(f.FieldType, f.Name, go, depth, 0);
							if (v != null)
								f.SetValue(c, v);
						}
			}
		}

		// owner == null: a field of a plain [Serializable] class, where object references stay null.
		static object FillValue(Type type, string name, GameObject owner, int depth, int nest)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray && type.GetArrayRank() == 1)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			// Unity leaves a missing object reference null after loading; here a GameObject or
			// component reference gets a new child object named after the field, and other asset
			// types get a blank one.
			if (typeof(Object).IsAssignableFrom(type)) {
				if (owner == null)
					return null;
				if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
					return Blank(type, name);
				if (type.IsAbstract && !type.IsAssignableFrom(typeof(Transform)))
					return null;
				GameObject child = new GameObject(name);
				child.transform.SetParent(owner.transform, false);
				if (type == typeof(GameObject))
					return child;
				if (type.IsAssignableFrom(typeof(Transform)))
					return child.transform;
				Component comp = child.AddComponent(type);
				if (depth > 1)
					Fill(child, depth - 1);
				return comp;
			}
			if (!type.IsValueType && UnityType(type, false) && nest < 7) {
				object o = New(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (Serialized(f) && f.GetValue(o) == null) {
							object v = FillValue(f.FieldType, f.Name, null, 0, nest + 1);
							if (v != null)
								f.SetValue(o, v);
						}
				return o;
			}
			return null;
		}

		// A blank asset (missing art): Sprite, Texture, or any asset type with a parameterless constructor.
		internal static Object Blank(Type type, string name)
		{
			Object o = null;
			if (type == typeof(Sprite))
				o = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Texture) || type == typeof(Texture2D))
				o = new Texture2D(1, 1);
			else if (!type.IsAbstract) {
				ConstructorInfo ci = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ci != null)
					o = (Object)ci.Invoke(null);
			}
			if (o != null)
				o.name = name;
			return o;
		}
	}
}
