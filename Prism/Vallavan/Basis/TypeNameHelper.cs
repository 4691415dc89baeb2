/*
 * Renders types in C# style, showing generics with their arguments and arrays with a [] suffix,
 * and falls back to the plain runtime name if rendering throws.
 */
namespace Vallavan.Basis
{
  using System;
  using System.Linq;
  using static System.String;

  /// <summary>
  /// Helper producing pretty-printed representations of types.
  /// </summary>
  public static class TypeNameHelper {
    /// <summary>
    /// Recursive, and the generic check comes before the array check. For example, Dictionary`2 of
    /// string and int[] gives Dictionary&lt;String, Int32[]&gt;, and List&lt;int&gt;[] gives
    /// List&lt;Int32&gt;[].
    /// </summary>
    internal static string prettyPrintRaw(Type t) =>
      t.IsGenericType
      ? Format("{0}<{1}>", t.Name.Split('`')[0],
          Join(", ", (from x in t.GetGenericArguments() select prettyPrintRaw(x)).ToArray()))
      : t.IsArray
          ? prettyPrintRaw(t.GetElementType()) + "[]"
          : t.Name;

    public static string prettyPrintType(Type t) {
      string str;
      try {
        str = prettyPrintRaw(t);
      } catch (Exception) {
        str = t.Name;
      }
      return str;
    }

    public static string prettyPrintTypeParam<T>() => prettyPrintType(typeof (T));
  }
}
