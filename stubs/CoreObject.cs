// Stand-in for Unity: the object model (Object, ScriptableObject, Instantiate with deep copy, Destroy, Unity's null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && (object)c.gameObject != null ? c.gameObject.name : objectName; }
            set { if (this is Component c && (object)c.gameObject != null) c.gameObject.name = value; else objectName = value; }
        }


        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return instanceId; }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Create(so.GetType());
                var map = new Dictionary<Object, Object> { { so, copy } };
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject sourceGo = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            // Unity can also instantiate other assets, such as materials or meshes. This stub
            // accepts only ScriptableObjects, GameObjects and Components, and throws for any other
            // Object.
            if (sourceGo == null) throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
            var objects = new Dictionary<Object, Object>();
            GameObject root = CloneTree(sourceGo, objects);
            root.name = sourceGo.name + "(Clone)";
            Transform t = root.transform;
            if (position.HasValue)
            {
                t.SetParentRaw(null);
                t.position = position.Value;
                t.rotation = rotation.Value;
                if (parent != null) t.SetParent(parent, true);
            }
            else if (parent != null)
            {
                t.SetParent(parent, worldStays);
            }
            Engine.AfterCreate(root);
            return objects[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var list = new List<GameObject>();
            Collect(source, list);
            foreach (var src in list)
            {
                var go = new GameObject(src.name, src.transform is RectTransform, false);
                map[src] = go;
                map[src.transform] = go.transform;
                for (int i = 1; i < src.components.Count; i++)
                {
                    var comp = src.components[i];
                    var copy = (Component)Create(comp.GetType());
                    copy.gameObject = go;
                    go.components.Add(copy);
                    map[comp] = copy;
                }
            }
            foreach (var src in list)
            {
                var go = (GameObject)map[src];
                go.activeSelfFlag = src.activeSelfFlag;
                go.tag = src.tag;
                go.layer = src.layer;
                var st = src.transform;
                var ct = go.transform;
                if (st.parent != null && src != source) ct.SetParentRaw((Transform)map[st.parent]);
                ct.localPosition = st.localPosition;
                ct.localRotation = st.localRotation;
                ct.localScale = st.localScale;
                CopyFields(st, ct, map);
                for (int i = 1; i < src.components.Count; i++)
                {
                    var comp = src.components[i];
                    var copy = (Component)map[comp];
                    if (comp is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
                    CopyFields(comp, copy, map);
                }
            }
            foreach (var src in list) Engine.Register((GameObject)map[src]);
            return (GameObject)map[source];
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, list);
        }

        static bool IsScript(Type t)
        {
            return t.Assembly != typeof(Object).Assembly && t.Assembly != typeof(object).Assembly && !t.Assembly.GetName().Name.StartsWith("System");
        }

        /// <summary>
        /// What Unity's serializer gives a new script or asset: serialized arrays, lists, strings and
        /// [Serializable] class fields that are null become empty.
        /// </summary>
        internal static void FillSerialized(object target, int depth = 0)
        {
            if (!IsScript(target.GetType()) || depth > 6 || (depth > 0 && target is Object)) return;
            for (var t = target.GetType(); t != null && IsScript(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                    object value = f.GetValue(target);
                    if (value == null)
                    {
                        value = Empty(f.FieldType);
                        if (value == null) continue;
                        f.SetValue(target, value);
                    }
                    if (value is IList list && !(value is Array a && a.GetType().GetElementType().IsValueType))
                        foreach (var item in list) { if (item != null) FillSerialized(item, depth + 1); }
                    else FillSerialized(value, depth + 1);
                }
        }

        static object Empty(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments()[0].IsInterface ? null : Activator.CreateInstance(type);
            bool ours = IsScript(type) || type.Assembly == typeof(Object).Assembly;
            if (!ours || !type.IsClass || !type.IsSerializable || type.IsAbstract || typeof(Object).IsAssignableFrom(type)) return null;
            return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        }

        internal static object Create(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        static readonly HashSet<Type> baseTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(object)
        };

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        // Unity copies the serialized fields: public or [SerializeField], not static/readonly/[NonSerialized].
        // The stand-in's own components keep all of their state.
        static List<FieldInfo> SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            fields = new List<FieldInfo>();
            bool stub = type.Assembly == typeof(Object).Assembly;
            for (var t = type; t != null && !baseTypes.Contains(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool marked = f.IsDefined(typeof(SerializeField), true);
                    if (!stub && !f.IsPublic && !marked) continue;
                    // Unity never serializes delegate fields, even when they carry
                    // [SerializeField]. This stub copies such fields and rebinds their targets
                    // through Rebind.
                    if (!stub && typeof(Delegate).IsAssignableFrom(f.FieldType) && !marked) continue;
                    if (!stub && !marked && !IsSerializableType(f.FieldType)) continue;
                    fields.Add(f);
                }
            }
            fieldCache[type] = fields;
            return fields;
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            // Unity does not serialize Dictionary fields, but a public Dictionary passes this test
            // because the type is marked Serializable. Instantiate therefore copies its entries
            // here, while in Unity the clone keeps only its field initializer's value.
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract;
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Delegate d: return Rebind(d, map);
                case Array array:
                {
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                }
                case IDictionary dict:
                {
                    var copy = (IDictionary)Create(dict.GetType());
                    foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map);
                    return copy;
                }
                case IList list when value.GetType().IsGenericType:
                {
                    var copy = (IList)Create(list.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
                }
            }
            var type = value.GetType();
            if (type.IsValueType || !type.IsSerializable || type.Namespace == "System" || type.Namespace?.StartsWith("System.") == true) return value;
            var clone = Create(type);
            CopyFields(value, clone, map);
            return clone;
        }

        static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var one = part;
                if (part.Target is Object target && map.TryGetValue(target, out var mapped))
                    one = Delegate.CreateDelegate(part.GetType(), mapped, part.Method);
                result = Delegate.Combine(result, one);
            }
            return result;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is GameObject g ? g : (target as Component)?.gameObject;
            // In Unity, DontDestroyOnLoad on an object that is not a root only logs a warning and
            // leaves the object alone. This stub instead marks the object's root.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return Engine.FindAll(type).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Engine.FindAll(type).ToList();
            var array = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
            return (Object[])array;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Create(type);
            FillSerialized(so);
            so.name = "";
            Engine.Call(so, "Awake");
            Engine.Call(so, "OnEnable");
            return so;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Attributes: read by nothing here, kept so the scripts compile as in the editor.
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is ignored here, whereas Unity's HeaderAttribute keeps it in a public
        /// readonly header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    public class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        /// <summary>
        /// Unity also offers a three-type constructor that fills m_Type2. This stub has none, so
        /// m_Type2 always stays null.
        /// </summary>
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    }
}
