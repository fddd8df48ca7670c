// Stand-in for UnityEngine (Unity engine): the serializer's part -- serialized fields, Instantiate cloning, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    // Which fields Unity's serializer would keep: public, not readonly / [NonSerialized], of a
    // serializable type (primitives, enums, string, engine structs, UnityEngine.Object, UnityEvent,
    // one-level List<T> / T[], [Serializable] classes and structs).
    internal static class Serializer
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineType(Type t) { return t.Assembly == engine; }

        static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsValueType && IsEngineType(t)) return true;
            return IsSerializableClass(t) || (t.IsValueType && t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly);
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        // Serialized fields of t, base class fields first, in declaration order.
        internal static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var found)) return found;
            var chain = new List<Type>();
            for (var k = t; k is not null && k != typeof(object) && !IsEngineBase(k); k = k.BaseType) chain.Insert(0, k);
            var list = new List<FieldInfo>();
            foreach (var k in chain)
            {
                // Only public fields are taken here, so a private field marked [SerializeField],
                // which Unity serializes, is never filled in by Populate, copied by Instantiate or
                // written by JsonUtility in this stub.
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && IsSerializableType(f.FieldType, true)) list.Add(f);
                }
            }
            found = list.ToArray();
            fieldCache[t] = found;
            return found;
        }

        internal static bool IsEngineBase(Type k)
        {
            return k == typeof(Object) || k == typeof(Component) || k == typeof(Behaviour) || k == typeof(MonoBehaviour);
        }

        // What Unity's deserializer does for a script in a scene: serialized fields are never null
        // (UnityEvent, List, array and [Serializable] class fields are created, strings are "").
        internal static void Populate(object obj) { Populate(obj, 0); }

        static void Populate(object obj, int depth)
        {
            var t = obj.GetType();
            if (IsEngineType(t) || depth > 7) return;
            foreach (var f in Fields(t))
            {
                if (f.GetValue(obj) is not null) continue;
                var ft = f.FieldType;
                object value = null;
                if (ft == typeof(string)) value = "";
                else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                else if (typeof(UnityEventBase).IsAssignableFrom(ft) || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                    value = Activator.CreateInstance(ft);
                else if (IsSerializableClass(ft) && ft.GetConstructor(Type.EmptyTypes) is not null)
                {
                    value = Activator.CreateInstance(ft);
                    Populate(value, depth + 1);
                }
                if (value is not null) f.SetValue(obj, value);
            }
        }
    }

    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> engineFields = new Dictionary<Type, FieldInfo[]>();

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.go;
            // Only GameObjects and components can be cloned in this stub, while Unity's
            // Instantiate also copies other objects such as ScriptableObjects and materials.
            if (source is null) throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);

            if (parent is not null)
            {
                clone.tr.parentTr = parent;
                parent.children.Add(clone.tr);
                if (parent.go.isAsset) Engine.MarkAsset(clone);
            }
            else
            {
                clone.tr.lp = source.tr.position;
                clone.tr.lr = source.tr.rotation;
            }

            // Registered only now, so Awake sees every field already copied.
            var all = new List<Component>();
            Collect(clone, all);
            foreach (var c in all)
            {
                if (c is Transform) continue;
                Serializer.Populate(c);
                Engine.RegisterComponent(c);
            }
            foreach (var c in all) Engine.Sync(c);
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        static void Collect(GameObject go, List<Component> list)
        {
            list.AddRange(go.components);
            foreach (var child in go.tr.children) Collect(child.go, list);
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.selfActive = source.selfActive;
            if (source.tr is RectTransform srt)
            {
                go.EnsureRectTransform();
                ((RectTransform)go.tr).sizeDelta = srt.sizeDelta;
            }
            go.tr.lp = source.tr.lp;
            go.tr.lr = source.tr.lr;
            go.tr.ls = source.tr.ls;
            map[source] = go;
            map[source.tr] = go.tr;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = go.AddComponent(c.GetType(), false);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.tr.children)
            {
                var childClone = CloneTree(child.go, map, pairs);
                childClone.tr.parentTr = go.tr;
                go.tr.children.Add(childClone.tr);
            }
            return go;
        }

        // Engine stand-in types copy all their own state; script types copy their serialized fields.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
            foreach (var f in FieldsToCopy(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static IEnumerable<FieldInfo> FieldsToCopy(Type t)
        {
            if (!engineFields.TryGetValue(t, out var own))
            {
                var list = new List<FieldInfo>();
                for (var k = t; k is not null && !Serializer.IsEngineBase(k); k = k.BaseType)
                {
                    if (Serializer.IsEngineType(k))
                        list.AddRange(k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                own = list.ToArray();
                engineFields[t] = own;
            }
            foreach (var f in own) yield return f;
            if (!Serializer.IsEngineType(t))
            {
                foreach (var f in Serializer.Fields(t)) yield return f;
            }
        }

        // References into the original hierarchy go to the clone's counterparts; collections,
        // [Serializable] objects and UnityEvents are copied; everything else is shared.
        internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (v is UnityEventBase e) return e.CloneFor(map);
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (depth < 10 && Serializer.IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) is not null)
            {
                var copy = Activator.CreateInstance(t);
                var fields = Serializer.IsEngineType(t)
                    ? t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    : Serializer.Fields(t);
                foreach (var f in fields) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }

    public static class JsonUtility
    {
        // Only serialized fields (no properties), declaration order, compact.
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                foreach (var f in Serializer.Fields(objectType))
                {
                    // Unity writes object references as instance ids; they are left out here.
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) list.Add(f);
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = member.Name;
                p.Ignored = false;
                p.Readable = true;
                p.Writable = true;
                p.Converter = null;
                p.DefaultValueHandling = DefaultValueHandling.Include;
                p.NullValueHandling = NullValueHandling.Include;
                if (p.PropertyType == typeof(string)) p.ValueProvider = new NoNullString(p.ValueProvider);
                return p;
            }
        }

        // Unity's serializer has no null string: a null string field is written, and read back, as "".
        sealed class NoNullString : IValueProvider
        {
            readonly IValueProvider field;

            internal NoNullString(IValueProvider field) { this.field = field; }

            public object GetValue(object target) { return field.GetValue(target) ?? ""; }

            public void SetValue(object target, object value) { field.SetValue(target, value ?? ""); }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Formatting = Formatting.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            // A value that does not fit its field leaves the field as it was, instead of failing the whole read.
            Error = (sender, args) => { if (args.CurrentObject != args.ErrorContext.OriginalObject || args.ErrorContext.Member is not null) args.ErrorContext.Handled = true; },
        };

        public static string ToJson(object obj)
        {
            if (obj is null) return "";
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        // Keys present in the JSON overwrite the object's fields; missing keys keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite is null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }
}
