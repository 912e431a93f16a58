// Stand-in for Unity's ScriptableObject: data objects made with CreateInstance (Awake and OnEnable on creation).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool enabledLive;

        public ScriptableObject() { }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = CreateUninitialized(type);
            Awaken(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        internal static ScriptableObject CreateUninitialized(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("Type must derive from ScriptableObject and not be abstract: " + type);
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        internal static void Awaken(ScriptableObject so)
        {
            var m = Engine.MessagesOf(so.GetType());
            Engine.Call(so, m.Awake);
            if (so.destroyed) return;
            so.enabledLive = true;
            Engine.Call(so, m.OnEnable);
        }
    }
}
