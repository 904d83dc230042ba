// Stand-in for Unity's serializer: which fields it keeps (public ones and [SerializeField] private ones,
// not static, const, readonly or [NonSerialized]), the blanks it fills when a scene loads (a blank
// placeholder for each Unity object reference left unset, empty lists and strings), the copy that
// Instantiate makes, and JsonUtility on the same rules (the work handed to Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && (t.Assembly != typeof(Object).Assembly || t.IsValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                    if (marked && !field.IsInitOnly && !field.IsLiteral && !field.IsNotSerialized && IsSerializable(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            cached = fields.ToArray();
            s_fields[type] = cached;
            return cached;
        }

        internal static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(type.GetGenericArguments()[0]);
            }
            return IsSerializableElement(type);
        }

        private static bool IsSerializableElement(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsGenericType || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Namespace == "UnityEngine");
        }

        private static bool IsPlainData(Type type)
        {
            return !type.IsPrimitive && !type.IsEnum && type != typeof(string) && !typeof(Object).IsAssignableFrom(type)
                && !type.IsArray && !(type.IsGenericType) && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Fills what Unity's serializer never leaves null in a loaded object.</summary>
        internal static void FillBlanks(object target, GameObject owner, int depth = 0)
        {
            // Here, nested plain data deeper than depth 7 is left as it is. Unity's serializer
            // instead keeps filling such classes down to its own depth limit of 10.
            if (target == null || depth > 7)
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                object value = field.GetValue(target);
                Type type = field.FieldType;
                if (value == null)
                {
                    value = Blank(type, field.Name, owner, depth);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                    continue;
                }
                if (value is IList list && !(value is Array && type.GetElementType().IsPrimitive))
                {
                    foreach (object element in list)
                    {
                        // Here, a null element in a list or array of [Serializable] classes stays
                        // null. Unity's serializer has no null for such classes and puts a new
                        // default instance in its place.
                        if (element != null && IsPlainData(element.GetType()))
                        {
                            FillBlanks(element, owner, depth + 1);
                        }
                    }
                }
                else if (IsPlainData(type))
                {
                    FillBlanks(value, owner, depth + 1);
                }
            }
        }

        private static object Blank(Type type, string fieldName, GameObject owner, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Placeholder(type, fieldName, owner);
            }
            if (IsPlainData(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object data = Activator.CreateInstance(type);
                FillBlanks(data, owner, depth + 1);
                return data;
            }
            return null;
        }

        /// <summary>A blank stand-in for an unset reference: missing art and objects that no scene here holds.</summary>
        internal static Object Placeholder(Type type, string fieldName, GameObject owner)
        {
            // Unity leaves an unset object reference as null, so it compares equal to null. When
            // an owner is given, this stub instead hands back a live object that is not null: a
            // new ScriptableObject, a placeholder GameObject in the owner's scene (carrying the
            // engine component asked for), or a new engine asset named after the field.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return type.IsAbstract || owner == null ? null : ScriptableObject.CreateInstance(type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null || (typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(Object).Assembly))
                {
                    return null;
                }
                Type concrete = Concrete(type);
                if (concrete == null)
                {
                    return null;
                }
                GameObject go = new GameObject(fieldName) { m_isPlaceholder = true };
                go.SetSceneRecursive(owner.m_scene);
                if (concrete == typeof(GameObject))
                {
                    return go;
                }
                if (concrete == typeof(Transform))
                {
                    return go.transform;
                }
                return go.AddComponent(concrete);
            }
            if (type.IsAbstract)
            {
                return null;
            }
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = fieldName;
            return asset;
        }

        private static Type Concrete(Type type)
        {
            if (!type.IsAbstract)
            {
                return type;
            }
            if (type == typeof(Collider2D))
            {
                return typeof(BoxCollider2D);
            }
            if (type == typeof(Renderer))
            {
                return typeof(SpriteRenderer);
            }
            return typeof(Object).Assembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract);
        }

        /// <summary>Instantiate's copy: the serialized fields, with references into the copied objects redirected.</summary>
        internal static void CopySerialized(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, Clone(field.GetValue(from), map));
            }
        }

        /// <summary>Instantiate's copy of a component's own state where the component is the engine's (or a plug-in's).</summary>
        internal static void CopyEngineState(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (t.Assembly != typeof(Object).Assembly)
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(to, Clone(field.GetValue(from), map));
                    }
                }
            }
        }

        private static object Clone(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(Clone(array.GetValue(i), map), i);
                    }
                    return copy;
                case IList list:
                    IList newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object element in list)
                    {
                        newList.Add(Clone(element, map));
                    }
                    return newList;
            }
            Type type = value.GetType();
            if (IsPlainData(type))
            {
                object data = Activator.CreateInstance(type, true);
                CopySerialized(value, data, map);
                return data;
            }
            return value;
        }

        /// <summary>JsonUtility's members: the serialized fields, no properties, no Unity object references.</summary>
        internal sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // For a MonoBehaviour or ScriptableObject, Unity's JsonUtility writes each Unity
                // object reference field as an instance ID. This resolver leaves all such fields
                // out of the JSON.
                return SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            // Unity's JsonUtility handles only an object at the top level and gives "{}" for an
            // array or list passed in. Newtonsoft here writes a JSON array instead.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Serialization.JsonSettings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object result = JsonConvert.DeserializeObject(json, type, Serialization.JsonSettings);
            Serialization.FillBlanks(result, null);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, Serialization.JsonSettings);
        }
    }
}
