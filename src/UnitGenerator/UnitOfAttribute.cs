/*
 * Marks a struct with an underlying type, generation options and an optional ToString format
 * string. AttributeUsage allows it only on structs and only once each.
 */
using System;

namespace UnitGenerator
{
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
    internal class UnitOfAttribute : Attribute
    {
        public Type Type { get; }

        public UnitGenerateOptions Options { get; }

        public string Format { get; }

        public UnitOfAttribute(Type type, UnitGenerateOptions options = UnitGenerateOptions.None, string toStringFormat = null)
        {
            Type = type;
            Options = options;
            Format = toStringFormat;
        }
    }
}
