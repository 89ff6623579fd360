using System;
using System.Diagnostics;
using System.Reflection;

namespace PtxUtils
{
    public static class EventHandlerUtils
    {
        /// <summary>
        /// Wrap an event handler with a <see cref="WeakEventHandler{T, E}"/> instance
        /// </summary>
        /// <typeparam name="E">The event argument type</typeparam>
        /// <param name="eventHandler">The event handler to wrap</param>
        /// <param name="unregister">A callback that will be called when the
        /// subscriber is dead, so that the source can unregister the
        /// weak event handler.</param>
        /// <returns>The weak event handler's method</returns>
        public static EventHandler<E> MakeWeak<E>(EventHandler<E> eventHandler, UnregisterCallback<E> unregister) where E : EventArgs
        {
            // Checked before the reflection below touches Method and Target.
            if (eventHandler == null)
                throw new ArgumentNullException(nameof(eventHandler));

            // The wrapper needs a live instance to hold weakly; a static handler has no target to
            // track.
            if (eventHandler.Method.IsStatic || eventHandler.Target == null)
                throw new ArgumentException(@"Only instance methods are supported.", nameof(eventHandler));

            // Closes the generic type over the method's declaring type, so the open delegate's
            // first parameter matches that method.
            var wehType = typeof(WeakEventHandler<,>).MakeGenericType(eventHandler.Method.DeclaringType, typeof(E));
            ConstructorInfo wehConstructor = wehType.GetConstructor(new[] { typeof(EventHandler<E>), typeof(UnregisterCallback<E>) });
            Debug.Assert(wehConstructor != null);
            // Returns the wrapper's Handler delegate, which keeps the wrapper alive through its
            // Target. The subscriber is held only weakly.
            var weh = (IWeakEventHandler<E>)wehConstructor.Invoke(new object[] { eventHandler, unregister });
            return weh.Handler;
        }

        /// <summary>
        /// Wrap an event handler with a <see cref="WeakEventHandler{T}"/> instance
        /// </summary>
        /// <param name="eventHandler">The event handler to wrap</param>
        /// <param name="unregister">A callback that will be called when the
        /// subscriber is dead, so that the source can unregister the
        /// weak event handler.</param>
        /// <returns>The weak event handler's method</returns>
        public static EventHandler MakeWeak(EventHandler eventHandler, UnregisterCallback unregister)
        {
            if (eventHandler == null)
                throw new ArgumentNullException(nameof(eventHandler));
                
            if (eventHandler.Method.IsStatic || eventHandler.Target == null)
                throw new ArgumentException(@"Only instance methods are supported.", nameof(eventHandler));

            var wehType = typeof(WeakEventHandler<>).MakeGenericType(eventHandler.Method.DeclaringType);
            ConstructorInfo wehConstructor = wehType.GetConstructor(new[] { typeof(EventHandler), typeof(UnregisterCallback) });
            Debug.Assert(wehConstructor != null);
            var weh = (IWeakEventHandler)wehConstructor.Invoke(new object[] { eventHandler, unregister });
            return weh.Handler;
        }
    }

    /// <summary>
    /// Implements a weak event handler
    /// </summary>
    /// <typeparam name="T">The target type</typeparam>
    /// <typeparam name="E">The event argument type</typeparam>
    public class WeakEventHandler<T, E> : IWeakEventHandler<E>
        where T : class
        where E : EventArgs
    {
        private delegate void OpenEventHandler(T @this, object sender, E e);

        private readonly WeakReference targetRef;
        private readonly OpenEventHandler openHandler;
        private readonly EventHandler<E> handler;
        private UnregisterCallback<E> unregister;

        public WeakEventHandler(EventHandler<E> eventHandler, UnregisterCallback<E> unregister)
        {
            targetRef = new WeakReference(eventHandler.Target);
            // Binds the method as an open instance delegate, so no strong reference to the target
            // is kept.
            openHandler = (OpenEventHandler)Delegate.CreateDelegate(typeof(OpenEventHandler), null, eventHandler.Method);
            // Stored once so that unregister gets the same delegate instance the source
            // subscribed.
            handler = Invoke;
            this.unregister = unregister;
        }

        public void Invoke(object sender, E e)
        {
            // The first call after the target is collected unregisters once; later calls do
            // nothing.
            if (targetRef.Target is T target)
                openHandler(target, sender, e);
            else if(unregister != null)
            {
                unregister(handler);
                // Cleared so the callback runs at most once even if the event fires again.
                unregister = null;
            }
        }

        public EventHandler<E> Handler => handler;

        public static implicit operator EventHandler<E>(WeakEventHandler<T, E> weh)
        {
            return weh.handler;
        }
    }

    /// <summary>
    /// Implements a weak event handler for a plain <see cref="EventHandler"/>
    /// </summary>
    /// <typeparam name="T">target class</typeparam>
    public class WeakEventHandler<T> : IWeakEventHandler
        where T : class
    {
        private delegate void OpenEventHandler(T @this, object sender, EventArgs e);

        private readonly WeakReference targetRef;
        private readonly OpenEventHandler openHandler;
        private readonly EventHandler handler;
        private UnregisterCallback unregister;

        public WeakEventHandler(EventHandler eventHandler, UnregisterCallback unregister)
        {
            targetRef = new WeakReference(eventHandler.Target);
            // Same open binding as the generic form, so the subscriber stays collectable.
            openHandler = (OpenEventHandler)Delegate.CreateDelegate(typeof(OpenEventHandler), null, eventHandler.Method);
            handler = Invoke;
            this.unregister = unregister;
        }

        public void Invoke(object sender, EventArgs e)
        {
            // Unregisters once when the target is gone and does nothing afterwards.
            if (targetRef.Target is T target)
                openHandler(target, sender, e);
            else if (unregister != null)
            {
                unregister(handler);
                unregister = null;
            }
        }

        public EventHandler Handler => handler;

        public static implicit operator EventHandler(WeakEventHandler<T> weh)
        {
            return weh.handler;
        }
    }
}
