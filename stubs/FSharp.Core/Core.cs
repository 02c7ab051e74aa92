// Stand-in for the early FSharp.Core (Microsoft.FSharp.Core): only the types and members
// that the VSLab sources call, each doing its real work. No registry serves that FSharp.Core.
using System;

namespace Microsoft.FSharp.Core
{
    /// <summary>The type of (); its only value is null.</summary>
    [Serializable]
    public sealed class Unit
    {
        private Unit() { }
    }

    /// <summary>A function value.</summary>
    [Serializable]
    public abstract class FSharpFunc<T, TResult>
    {
        public abstract TResult Invoke(T func);

        public static V InvokeFast<V>(FSharpFunc<T, FSharpFunc<TResult, V>> func, T arg1, TResult arg2)
        {
            return func.Invoke(arg1).Invoke(arg2);
        }
    }

    /// <summary>The early name of FSharpFunc.</summary>
    [Serializable]
    public abstract class FastFunc<T, TResult> : FSharpFunc<T, TResult>
    {
        public static V InvokeFast2<V>(FastFunc<T, FastFunc<TResult, V>> func, T arg1, TResult arg2)
        {
            OptimizedClosures.FastFunc2<T, TResult, V> f2 = func as OptimizedClosures.FastFunc2<T, TResult, V>;
            return f2 != null ? f2.Invoke(arg1, arg2) : func.Invoke(arg1).Invoke(arg2);
        }

        public static W InvokeFast3<V, W>(FastFunc<T, FastFunc<TResult, FastFunc<V, W>>> func, T arg1, TResult arg2, V arg3)
        {
            return InvokeFast2<FastFunc<V, W>>(func, arg1, arg2).Invoke(arg3);
        }

        public static X InvokeFast4<V, W, X>(FastFunc<T, FastFunc<TResult, FastFunc<V, FastFunc<W, X>>>> func, T arg1, TResult arg2, V arg3, W arg4)
        {
            return InvokeFast3<V, FastFunc<W, X>>(func, arg1, arg2, arg3).Invoke(arg4);
        }
    }

    namespace OptimizedClosures
    {
        /// <summary>A curried function of two arguments that can be applied to both at once.</summary>
        [Serializable]
        public abstract class FastFunc2<T1, T2, TResult> : FastFunc<T1, FastFunc<T2, TResult>>
        {
            public abstract TResult Invoke(T1 arg1, T2 arg2);

            public override FastFunc<T2, TResult> Invoke(T1 arg1)
            {
                return new Partial(this, arg1);
            }

            [Serializable]
            private sealed class Partial : FastFunc<T2, TResult>
            {
                private readonly FastFunc2<T1, T2, TResult> f;
                private readonly T1 arg1;

                internal Partial(FastFunc2<T1, T2, TResult> f, T1 arg1)
                {
                    this.f = f;
                    this.arg1 = arg1;
                }

                public override TResult Invoke(T2 arg2)
                {
                    return f.Invoke(arg1, arg2);
                }
            }
        }
    }

    /// <summary>A mutable reference cell.</summary>
    [Serializable]
    public class FSharpRef<T>
    {
        public T contents;

        public FSharpRef(T contents)
        {
            this.contents = contents;
        }
    }

    /// <summary>The early name of FSharpRef.</summary>
    [Serializable]
    public class Ref<T> : FSharpRef<T>
    {
        public Ref(T contents) : base(contents) { }
    }

    /// <summary>Some value; None is null.</summary>
    [Serializable]
    public class FSharpOption<T>
    {
        public T Value { get; private set; }

        public FSharpOption(T value)
        {
            Value = value;
        }
    }

    /// <summary>The early name of FSharpOption.</summary>
    [Serializable]
    public class Option<T> : FSharpOption<T>
    {
        public Option(T value) : base(value) { }

        public T _Some1
        {
            get { return Value; }
        }
    }

    /// <summary>A first-class generic function: applied to a type argument it gives a function value.</summary>
    [Serializable]
    public abstract class TypeFunc
    {
        public abstract object Specialize<T>();
    }

    public enum SourceConstructFlags
    {
        ObjectType = 3,
        Closure = 6,
        Module = 7
    }

    /// <summary>The early name of SourceConstructFlags.</summary>
    public static class SourceLevelConstruct
    {
        public const SourceConstructFlags Closure = SourceConstructFlags.Closure;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class CompilationMappingAttribute : Attribute
    {
        public CompilationMappingAttribute(SourceConstructFlags sourceConstructFlags)
        {
            SourceConstructFlags = sourceConstructFlags;
        }

        public SourceConstructFlags SourceConstructFlags { get; private set; }
    }

    public static class LanguagePrimitives
    {
        public static class HashCompare
        {
            public static bool GenericEqualityIntrinsic<T>(T x, T y)
            {
                return object.Equals(x, y);
            }
        }
    }

    public static class Pervasives
    {
        /// <summary>Ends the process with the given exit code.</summary>
        public static T exit<T>(int exitcode)
        {
            System.Environment.Exit(exitcode);
            throw new InvalidOperationException("exit returned");
        }
    }
}
