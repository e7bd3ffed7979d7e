using System;

namespace UnitGenerator;

/// <summary>
/// Each value is its own bit, so options can be combined with bitwise OR, for example Comparable |
/// JsonConverter gives 32 + 128 = 160.
/// </summary>
[Flags]
internal enum UnitGenerateOptions
{
    /// <summary>
    /// The zero value, for when no option is chosen; a HasFlag check against it is always true, so
    /// test with equality instead.
    /// </summary>
    None = 0,
    
    /// <summary>Generate implicit operator (conversion operator)</summary>
    ImplicitOperator = 1 << 0,

    /// <summary>Generate Parse, TryParse method</summary>
    ParseMethod = 1 << 1,

    /// <summary>Generate Min, Max method</summary>
    MinMaxMethod = 1 << 2,

    /// <summary>Generate arithmetic operator, uses type-underlying operator</summary>
    ArithmeticOperator = 1 << 3,

    /// <summary>Generate arithmetic operator with value type, uses type-underlying operator</summary>
    ValueArithmeticOperator = 1 << 4,

    /// <summary>Generate IComparable&lt;T>, IComparer&lt;T>, IEquatable&lt;T> and IEqualityComparer&lt;T> methods</summary>
    Comparable = 1 << 5,

    /// <summary>Generate validate method</summary>
    Validate = 1 << 6,

    /// <summary>Generate System.Text.Json.Serialization.JsonConverter</summary>
    JsonConverter = 1 << 7,

    /// <summary>Generate MessagePack.Formatters.IMessagePackFormatter</summary>
    MessagePackFormatter = 1 << 8,

    /// <summary>Generate Dapper.SqlMapper.TypeHandler</summary>
    DapperTypeHandler = 1 << 9,

    /// <summary>Generate Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter</summary>
    EntityFrameworkValueConverter = 1 << 10,

    /// <summary>Don't generate equals operator and you need to implement it by hand. Recommended for EF</summary>
    WithoutComparisonOperator = 1 << 11,

    /// <summary>Use <see cref="System.Text.Json.Serialization.JsonConverter{T}"/> as key supported(parse from string)</summary>
    JsonConverterDictionaryKeySupport = 1 << 12
}
