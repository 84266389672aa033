// Stands in for Unity's UnityEngine.Events: UnityAction and UnityEvent with persistent (scene-wired) and
// runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> persistent = new(), runtime = new();

        /// <summary>A new event of the same type with the persistent listeners only, each bound to
        /// remap(target) when its target is a UnityEngine.Object.</summary>
        internal UnityEventBase ClonePersistent(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in persistent)
                copy.persistent.Add(d.Target is Object o ? Delegate.CreateDelegate(d.GetType(), remap(o), d.Method) : d);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);
        /// <summary>Removes the runtime listeners only; those wired in the scene stay.</summary>
        public void RemoveAllListeners() => runtime.Clear();
        internal void AddPersistentListener(UnityAction call) => persistent.Add(call);

        /// <summary>Persistent listeners first, then runtime ones; an exception is logged and the rest still run.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in persistent.Concat(runtime).ToList())
                Engine.Guard(() => call());
        }
    }
}
