// Stand-in for the early FSharp.Core (Microsoft.FSharp.Control): first-class events.
using System;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Control
{
    /// <summary>An event that F# functions can listen to.</summary>
    public interface IEvent<T>
    {
        void Add(FastFunc<T, Unit> callback);
    }

    /// <summary>An event that delegates of type D can listen to.</summary>
    public interface IDelegateEvent<D, T>
    {
        void AddHandler(D handler);
        void RemoveHandler(D handler);
    }

    public interface IEvent<D, T> : IDelegateEvent<D, T>, IEvent<T>
    {
    }

    public delegate void FSharpHandler<T>(object sender, T args);

    /// <summary>An event that its owner triggers and that others listen to through Publish.</summary>
    [Serializable]
    public class FSharpEvent<T>
    {
        private FSharpHandler<T> handlers;
        private readonly Published publish;

        public FSharpEvent()
        {
            publish = new Published(this);
        }

        public IEvent<FSharpHandler<T>, T> Publish
        {
            get { return publish; }
        }

        public void Trigger(T arg)
        {
            FSharpHandler<T> h = handlers;
            if (h != null)
                h(null, arg);
        }

        [Serializable]
        private sealed class Published : IEvent<FSharpHandler<T>, T>
        {
            private readonly FSharpEvent<T> owner;

            internal Published(FSharpEvent<T> owner)
            {
                this.owner = owner;
            }

            public void AddHandler(FSharpHandler<T> handler)
            {
                owner.handlers += handler;
            }

            public void RemoveHandler(FSharpHandler<T> handler)
            {
                owner.handlers -= handler;
            }

            public void Add(FastFunc<T, Unit> callback)
            {
                AddHandler(delegate (object sender, T args) { callback.Invoke(args); });
            }
        }

        [Serializable]
        internal sealed class Trigger_ : FastFunc<T, Unit>
        {
            private readonly FSharpEvent<T> owner;

            internal Trigger_(FSharpEvent<T> owner)
            {
                this.owner = owner;
            }

            public override Unit Invoke(T arg)
            {
                owner.Trigger(arg);
                return null;
            }
        }
    }

    public static class IEventModule
    {
        /// <summary>A new event: the function that triggers it, and the event.</summary>
        public static Tuple<FastFunc<T, Unit>, IEvent<T>> create<T>()
        {
            FSharpEvent<T> e = new FSharpEvent<T>();
            return new Tuple<FastFunc<T, Unit>, IEvent<T>>(new FSharpEvent<T>.Trigger_(e), e.Publish);
        }
    }
}
