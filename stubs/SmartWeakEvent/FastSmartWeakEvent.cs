// Stand-in for the SmartWeakEvent library's FastSmartWeakEvent<T>: an event whose
// subscribers are held weakly, so subscribing does not keep the subscriber alive.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SmartWeakEvent
{
    /// <summary>
    /// Event of delegate type T (void (object sender, TArgs e), TArgs an EventArgs).
    /// The target of an instance handler is held by a WeakReference: once it is collected
    /// the handler is dropped and no longer invoked. Static handlers are held normally.
    /// </summary>
    public sealed class FastSmartWeakEvent<T> where T : class
    {
        private sealed class Entry
        {
            public WeakReference Target;   // null for a static handler
            public MethodInfo Method;
            public Action<object, object, EventArgs> Call;
        }

        private readonly List<Entry> entries = new List<Entry>();

        static FastSmartWeakEvent()
        {
            if (!typeof(T).IsSubclassOf(typeof(Delegate)))
                throw new ArgumentException("T must be a delegate type");
            MethodInfo invoke = typeof(T).GetMethod("Invoke");
            ParameterInfo[] p = invoke.GetParameters();
            if (invoke.ReturnType != typeof(void) || p.Length != 2 || p[0].ParameterType != typeof(object)
                || !typeof(EventArgs).IsAssignableFrom(p[1].ParameterType))
                throw new ArgumentException("T must be void (object sender, EventArgs-derived e)");
        }

        public void Add(T handler)
        {
            if (handler == null) return;
            foreach (Delegate d in ((Delegate)(object)handler).GetInvocationList())
            {
                if (d.Target != null && d.Method.IsStatic)
                    throw new ArgumentException("A static method closed over its first argument is not supported.");
                if (d.Target != null && d.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                    throw new ArgumentException("A handler that captures variables (closure) would be collected at once; use a method of a real object.");
                var entry = new Entry
                {
                    Target = d.Target == null ? null : new WeakReference(d.Target),
                    Method = d.Method,
                    Call = MakeCall(d.Method),
                };
                lock (entries) entries.Add(entry);
            }
        }

        public void Remove(T handler)
        {
            if (handler == null) return;
            foreach (Delegate d in ((Delegate)(object)handler).GetInvocationList())
            {
                lock (entries)
                {
                    for (int i = entries.Count - 1; i >= 0; i--)
                    {
                        Entry e = entries[i];
                        object target = e.Target == null ? null : e.Target.Target;
                        if (e.Method == d.Method && ReferenceEquals(target, d.Target) && (e.Target == null) == (d.Target == null))
                        {
                            entries.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>Invokes every live handler, in subscription order; dead ones are dropped.</summary>
        public void Raise(object sender, EventArgs e)
        {
            var live = new List<KeyValuePair<object, Entry>>();
            lock (entries)
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    Entry en = entries[i];
                    object target = null;
                    if (en.Target != null)
                    {
                        target = en.Target.Target;
                        if (target == null) { entries.RemoveAt(i--); continue; }
                    }
                    live.Add(new KeyValuePair<object, Entry>(target, en));
                }
            }
            foreach (var pair in live)
                pair.Value.Call(pair.Key, sender, e);
        }

        // Compiles (target, sender, e) => ((DeclaringType)target).Method((TSender)sender, (TArgs)e),
        // or the static call, so raising does not go through reflection.
        private static Action<object, object, EventArgs> MakeCall(MethodInfo method)
        {
            ParameterInfo[] p = method.GetParameters();
            var target = Expression.Parameter(typeof(object), "target");
            var sender = Expression.Parameter(typeof(object), "sender");
            var args = Expression.Parameter(typeof(EventArgs), "e");
            Expression instance = method.IsStatic ? null : Expression.Convert(target, method.DeclaringType);
            Expression call = Expression.Call(instance, method,
                Expression.Convert(sender, p[0].ParameterType),
                Expression.Convert(args, p[1].ParameterType));
            return Expression.Lambda<Action<object, object, EventArgs>>(call, target, sender, args).Compile();
        }
    }
}
