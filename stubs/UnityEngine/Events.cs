// Stand-in for Unity's UnityEngine.Events (UnityAction delegates and UnityEvent with runtime and persistent listeners).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Stand-in for a listener wired in the editor: Instantiate copies it and remaps its target.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>
        /// Unity has no such public method on UnityEventBase; there, persistent listeners are set
        /// in the editor.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            if (persistentCalls == null)
            {
                persistentCalls = new List<PersistentCall>();
            }
            persistentCalls.Add(new PersistentCall { target = target, method = methodName, argument = argument });
        }

        protected void InvokePersistent(bool hasArg, object arg)
        {
            if (persistentCalls == null)
            {
                return;
            }
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                // The method is matched by name alone, taking the first one with at most one
                // parameter up the type chain; Unity also matches the parameter type.
                MethodInfo method = FindMethod(call.target.GetType(), call.method);
                if (method == null)
                {
                    continue;
                }
                object[] args = method.GetParameters().Length == 0 ? null
                    : new[] { call.argument != null || !hasArg ? call.argument : arg };
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized]
        private List<UnityAction> _calls;

        private List<UnityAction> Calls => _calls ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Calls.Add(call);

        public void Invoke()
        {
            InvokePersistent(false, null);
            foreach (UnityAction call in Calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized]
        private List<UnityAction<T0>> _calls;

        private List<UnityAction<T0>> Calls => _calls ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(true, arg0);
            foreach (UnityAction<T0> call in Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
