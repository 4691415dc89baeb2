/*
 * Runs a function while holding a System.Threading.Lock, taking either an F# function or a .NET
 * delegate, and returns its result.
 */
using System;
using System.Threading;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis;

public static class DefaultValueOperators
{
  /// Runs <paramref name="f"/> holding <paramref name="gate"/>.
  public static T newLock<T>(Lock gate, FSharpFunc<Unit, T> f)
  {
    lock (gate)
      return f.Invoke(null);
  }

  public static T newLock<T>(Lock gate, Func<T> f)
  {
    lock (gate)
      return f();
  }
}
