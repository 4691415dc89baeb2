/*
 * Option helpers that never touch an option type directly: callers pass accessor functions for "is
 * there a value" and "get the value", so the same map, bind and default logic serves any
 * option-like type O, returning null (None) whenever the accessor reports no value.
 */
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Vallavan.Basis.Generic
{
   [CompilationMapping(SourceConstructFlags.Module)]
   public static class Option2
   {
      [CompilationArgumentCounts(new int[] { 1, 1 })] 
      public static FSharpOption<U> MapSome<T, U, O>(FSharpFunc<O, bool> get_IsSome,
          FSharpFunc<O, T> get_Value, FSharpFunc<T, U> f, O x) {
          if (get_IsSome.Invoke(x))
              return FSharpOption<U>.Some(
                f.Invoke(get_Value.Invoke(x)));
          return null;
      }

      [CompilationArgumentCounts(new int[] { 1, 1 })]
      public static FSharpOption<U> ChainSome<T, R, U, O>(
          FSharpFunc<R, bool> get_IsSome,
          FSharpFunc<O, bool> get_IsSome1,
          FSharpFunc<R, U> get_Value,
          FSharpFunc<O, T> get_Value3,
          FSharpFunc<T,  R> f, O x) {
          // Works as a bind: f turns the unwrapped value into another option-like R, which is
          // unwrapped again, so None comes back if either the input or f's result is empty.
          if (get_IsSome1.Invoke(x)) {
              R inner = f.Invoke(get_Value3.Invoke(x));
              if (get_IsSome.Invoke(inner))
                  return FSharpOption<U>
                    .Some(get_Value.Invoke(inner));

              return null;
          }
          return null;
      }

      [CompilationArgumentCounts(new int[] { 1, 1 })] 
      public static T ValueOrDefault<T, O>(FSharpFunc<O, bool> get_IsSome, 
          FSharpFunc<O, T> get_Value, T def, O x) {
          if (get_IsSome.Invoke(x))
              return get_Value.Invoke(x);
          return def;
      }
   }
}
