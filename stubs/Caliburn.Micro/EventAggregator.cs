// Stand-in for Caliburn.Micro (IEventAggregator, EventAggregator, IHandle<T>), written from RalveZa.UI's callers.
namespace Caliburn.Micro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// Implemented by a subscriber for each message type it handles.
    /// </summary>
    public interface IHandle<TMessage>
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void Unsubscribe(object subscriber);

        /// <summary>
        /// Hands <paramref name="message"/> to every subscriber's <see cref="IHandle{TMessage}"/> whose message type
        /// accepts it; <paramref name="marshal"/> runs the delivery (on the UI thread, a task ...).
        /// </summary>
        void Publish(object message, Action<Action> marshal);
    }

    /// <summary>
    /// Delivers messages to subscribers, holding them weakly so a forgotten subscriber can still be collected.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly List<WeakReference> _subscribers = new List<WeakReference>();

        public virtual void Subscribe(object subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }

            lock (_subscribers)
            {
                if (!_subscribers.Any(s => s.Target == subscriber))
                {
                    _subscribers.Add(new WeakReference(subscriber));
                }
            }
        }

        public virtual void Unsubscribe(object subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => !s.IsAlive || s.Target == subscriber);
            }
        }

        public virtual void Publish(object message, Action<Action> marshal)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            object[] targets;
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => !s.IsAlive);
                targets = _subscribers.Select(s => s.Target).Where(t => t != null).ToArray();
            }

            var messageType = message.GetType();
            marshal(() =>
            {
                foreach (var target in targets)
                {
                    foreach (var handler in target.GetType().GetInterfaces()
                        .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>)
                                    && i.GetGenericArguments()[0].IsAssignableFrom(messageType)))
                    {
                        try
                        {
                            handler.GetMethod(nameof(IHandle<object>.Handle)).Invoke(target, new[] { message });
                        }
                        catch (TargetInvocationException e)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                    }
                }
            });
        }
    }

    public static class EventAggregatorExtensions
    {
        /// <summary>
        /// Publishes on the UI thread and waits for the subscribers.
        /// </summary>
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }

        /// <summary>
        /// Publishes on the UI thread without waiting.
        /// </summary>
        public static void BeginPublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.BeginOnUIThread);
        }
    }
}
