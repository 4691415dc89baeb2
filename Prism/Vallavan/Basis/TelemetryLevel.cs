/*
 * Wraps F# curried functions as .NET equality and ordering comparers, and defines a signed
 * severity scale for telemetry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis;

[Serializable]
[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public sealed class LambdaEqualityComparer<T> : EqualityComparer<T>
{
    internal FSharpFunc<T, int> hashCode;

    internal FSharpFunc<T, FSharpFunc<T, bool>> eq;

    /// <summary>
    /// InvokeFast applies the curried eq to both arguments in one call, without first building a
    /// partial application.
    /// </summary>
    public override bool Equals(T x, T y) => FSharpFunc<T, T>.InvokeFast(eq, x, y);

    public override int GetHashCode(T obj) => hashCode.Invoke(obj);
}

[Serializable]
[Sealed]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public sealed class LambdaComparer<T> : Comparer<T>
{
    internal FSharpFunc<T, FSharpFunc<T, int>> compare;

    public override int Compare(T x, T y) => FSharpFunc<T, T>.InvokeFast(compare, x, y);
}

[Serializable]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public enum TelemetryLevel
{
    /// <summary>
    /// Severity falls as the value rises: errors and warnings are negative, Information is zero,
    /// and Debug and Verbose rise above it.
    /// </summary>
    Error = -2,
    Warning = -1,
    Information = 0,
    Debug = 1,
    Verbose = 2,
}
