// Stand-in for the early FSharp.Core (Microsoft.FSharp.Text): formats with %s.
using System;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Text
{
    /// <summary>A format string, typed by the function it prints through.</summary>
    [Serializable]
    public class Format<TPrinter, TState, TResidue, TResult, TTuple>
    {
        public Format(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public static class Printf
    {
        /// <summary>A function of one string a %s that gives the formatted string.</summary>
        public static T sprintf<TFormat, T>(TFormat format)
        {
            string text = (string)typeof(TFormat).GetProperty("Value").GetValue(format, null);
            return (T)Printer(text, typeof(T));
        }

        internal static object Printer(string text, Type result)
        {
            if (result == typeof(string))
                return text;
            Type rest = result.GetGenericArguments()[1];
            return Activator.CreateInstance(typeof(Step<>).MakeGenericType(rest), text);
        }

        [Serializable]
        internal sealed class Step<R> : FastFunc<string, R>
        {
            private readonly string text;

            public Step(string text)
            {
                this.text = text;
            }

            public override R Invoke(string s)
            {
                int at = text.IndexOf("%s", StringComparison.Ordinal);
                return (R)Printer(text.Substring(0, at) + s + text.Substring(at + 2), typeof(R));
            }
        }
    }
}
