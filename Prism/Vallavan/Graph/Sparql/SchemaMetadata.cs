/*
 * These members handle XML Schema datatypes for the SPARQL layer. The frozen sets, name functions
 * and lookup maps come from XmlSchemaData on every access. Lookups by prefixed name or by full
 * type URI return value options. A converter turns a lexical string into a boxed .NET value chosen
 * by the type's union tag and reports failures as Error results. The URI variant chains the two
 * steps: it resolves the type first, then converts the value. Small closure classes build a type's
 * standard name, its "xs:" prefixed name or its namespace URI.
 */
using System;
using System.Collections.Frozen;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using DispatchSupport;
using Microsoft.FSharp.Core;
using LanguagePrimitives = Microsoft.FSharp.Core.LanguagePrimitives;
namespace Vallavan.Graph.Sparql;
[global::Microsoft.FSharp.Core.RequireQualifiedAccess]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static class XmlSchemaMetadata
{
  /// <summary>
  /// Each property is only a pass-through to the matching XmlSchemaData static. Nothing is cached
  /// or computed here.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  public static global::System.Collections.Frozen.FrozenSet<XsType> types => XmlSchemaData.Types;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  public static global::System.Collections.Frozen.FrozenSet<string> standardNames => XmlSchemaData.StandardNames;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpFunc<XsType, string> StandardNameFunction => XmlSchemaData.StandardNameFunction;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Collections.Frozen.FrozenSet<XsType> KnownXsTypes => XmlSchemaData.KnownXsTypes;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  public static global::System.Collections.Frozen.FrozenSet<string> standardQNames => XmlSchemaData.StandardQNames;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpFunc<XsType, string> QNameFunction => XmlSchemaData.QNameFunction;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Collections.Frozen.FrozenSet<XsType> AllXsTypes => XmlSchemaData.AllXsTypes;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  public static global::System.Collections.Frozen.FrozenDictionary<string, XsType> standardQNameMap => XmlSchemaData.StandardQNameMap;

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  public static global::System.Collections.Frozen.FrozenDictionary<string, XsType> standardUriMap => XmlSchemaData.StandardUriMap;

  /// <summary>
  /// This is a single TryGetValue on standardQNameMap. A hit is wrapped in ValueSome and a miss
  /// becomes ValueNone, so the caller never sees an exception for an unknown name. How keys compare
  /// depends on the comparer the map was built with.
  /// </summary>
  public static FSharpValueOption<XsType> tryParseXsQName(string xsQName)
  {
    XsType value;
    bool flag = standardQNameMap.TryGetValue(xsQName, out value);
    FSharpValueOption<XsType> result;
    if (flag)
    {
      result = FSharpValueOption<XsType>.NewValueSome(value);
    }
    else
    {
      result = FSharpValueOption<XsType>.ValueNone;
    }
    return result;
  }

  /// <summary>
  /// This works like the name lookup but uses standardUriMap. tryParseXsValueWithTypeUri depends on
  /// it to resolve the type before converting a value.
  /// </summary>
  public static FSharpValueOption<XsType> tryParseXsUri(string xsUri)
  {
    XsType value;
    bool flag = standardUriMap.TryGetValue(xsUri, out value);
    FSharpValueOption<XsType> result;
    if (flag)
    {
      result = FSharpValueOption<XsType>.NewValueSome(value);
    }
    else
    {
      result = FSharpValueOption<XsType>.ValueNone;
    }
    return result;
  }

  /// <summary>
  /// The conversion is chosen by the XsType union tag. Each branch returns Ok with a boxed value or
  /// Error with a message. Exceptions from XmlConvert or the parse calls are caught inside each
  /// branch and returned as Error carrying the exception's message, so only the unsupported
  /// branches use fixed text.
  /// </summary>
  public static FSharpResult<object, string> tryParseXsValue(XsType xsType, string value)
  {
    switch (xsType.Tag)
    {
      case 1:
        // Each newline, carriage return and tab is replaced by one space, so the length does not
        // change. For example, "a\tb\r\n" becomes "a b  ". Runs of spaces are not collapsed and
        // nothing is trimmed.
        return FSharpResult<object, string>.NewOk(value.Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' '));
      case 2:
      case 3:
      case 4:
      case 5:
      case 6:
      case 7:
      case 8:
      case 9:
      case 10:
      case 11:
      case 12:
      case 13:
      case 14:
        // These tags are rejected with a fixed Error, whatever the input string is.
        return FSharpResult<object, string>.NewError("Not supported yet");
      case 15:
        try
        {
          return FSharpResult<object, string>.NewOk(XmlConvert.ToDecimal(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 16:
        try
        {
          // Int32 is tried first, and if that throws, for any reason including overflow, Int64 is
          // tried next. The boxed type therefore depends on the magnitude: "42" gives an Int32,
          // while "3000000000" gives an Int64. Callers must accept both. Text that is not a number
          // fails both attempts, and only the Int64 error message is returned.
          return FSharpResult<object, string>.NewOk(XmlConvert.ToInt32(value));
        }
        catch (global::System.Exception)
        {
          try
          {
            return FSharpResult<object, string>.NewOk(XmlConvert.ToInt64(value));
          }
          catch (global::System.Exception ex)
          {
            return FSharpResult<object, string>.NewError(ex.Message);
          }
        }
      case 17:
        try
        {
          // The value is accepted when it is zero or below. "0" and "-7" give Ok, "5" gives the
          // fixed error, and a number outside the Int64 range fails inside XmlConvert and returns
          // its message.
          long num2 = XmlConvert.ToInt64(value);
          FSharpResult<object, string> result2;
          if (num2 <= 0)
          {
            result2 = FSharpResult<object, string>.NewOk(num2);
          }
          else
          {
            result2 = FSharpResult<object, string>.NewError("Integer must not be positive");
          }
          return result2;
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 18:
        try
        {
          // The check is strict, so "0" is rejected here, unlike the branch just above.
          long num3 = XmlConvert.ToInt64(value);
          FSharpResult<object, string> result3;
          if (num3 < 0)
          {
            result3 = FSharpResult<object, string>.NewOk(num3);
          }
          else
          {
            result3 = FSharpResult<object, string>.NewError("Integer must be negative");
          }
          return result3;
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 19:
        try
        {
          // The value is accepted when it is zero or above. "-1" gives the fixed error.
          long num = XmlConvert.ToInt64(value);
          FSharpResult<object, string> result;
          if (num >= 0)
          {
            result = FSharpResult<object, string>.NewOk(num);
          }
          else
          {
            result = FSharpResult<object, string>.NewError("Integer must not be negative");
          }
          return result;
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 20:
        try
        {
          // The check is strict, so "0" gives "Integer must be positive".
          long num4 = XmlConvert.ToInt64(value);
          FSharpResult<object, string> result4;
          if (num4 > 0)
          {
            result4 = FSharpResult<object, string>.NewOk(num4);
          }
          else
          {
            result4 = FSharpResult<object, string>.NewError("Integer must be positive");
          }
          return result4;
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 21:
      case 22:
        try
        {
          // These two tags share an Int64 parse with no range check beyond what Int64 itself
          // allows.
          return FSharpResult<object, string>.NewOk(XmlConvert.ToInt64(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 23:
        try
        {
          // This branch and the unsigned ones below convert to a fixed-width type. A value out of
          // that type's range throws an overflow exception, which becomes an Error. For example,
          // "40000" fails here because Int16 stops at 32767.
          return FSharpResult<object, string>.NewOk(XmlConvert.ToInt16(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 24:
        try
        {
          // The range of SByte is -128 to 127, so "200" comes back as an Error.
          return FSharpResult<object, string>.NewOk(XmlConvert.ToSByte(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 25:
        try
        {
          // An unsigned converter rejects a leading minus sign on a nonzero value, so "-3" is
          // returned as an Error.
          return FSharpResult<object, string>.NewOk(XmlConvert.ToUInt64(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 26:
        try
        {
          return FSharpResult<object, string>.NewOk(XmlConvert.ToUInt32(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 27:
        try
        {
          return FSharpResult<object, string>.NewOk(XmlConvert.ToUInt16(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 28:
        try
        {
          return FSharpResult<object, string>.NewOk(XmlConvert.ToByte(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 29:
      case 30:
        try
        {
          // Both tags give a Double. XmlConvert accepts the XML spellings "INF", "-INF" and "NaN".
          return FSharpResult<object, string>.NewOk(XmlConvert.ToDouble(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 31:
        try
        {
          // XmlConvert accepts "true", "false", "1" and "0" after trimming whitespace. Any other
          // text, such as "True", becomes an Error.
          return FSharpResult<object, string>.NewOk(XmlConvert.ToBoolean(value));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 32:
        try
        {
          // RoundtripKind makes the DateTime's Kind follow the zone designator in the input. A
          // trailing Z gives a UTC value, and no designator gives an Unspecified one.
          return FSharpResult<object, string>.NewOk(XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 33:
        try
        {
          // For DateOnly the "o" pattern is yyyy-MM-dd. A date with a time-zone suffix or a time
          // part does not match and returns an Error.
          return FSharpResult<object, string>.NewOk(DateOnly.ParseExact(value, "o"));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 34:
      case 35:
        return FSharpResult<object, string>.NewError("Not supported yet");
      case 36:
        try
        {
          // Three patterns are tried. "o" needs exactly seven fraction digits, "HH:mm:ss" takes
          // whole seconds, and the F pattern allows zero to seven fraction digits, so "14:30:05.5"
          // parses. The invariant culture keeps the parse independent of machine settings, and a
          // zone suffix makes it fail.
          return FSharpResult<object, string>.NewOk(TimeOnly.ParseExact(value, new[] { "o", "HH:mm:ss", "HH:mm:ss.FFFFFFF" }, CultureInfo.InvariantCulture, DateTimeStyles.None));
        }
        catch (global::System.Exception ex)
        {
          return FSharpResult<object, string>.NewError(ex.Message);
        }
      case 37:
      case 38:
      case 39:
      case 40:
      case 41:
      case 42:
      case 43:
        return FSharpResult<object, string>.NewError("Not supported yet");
      default:
        // Any tag not listed above, including tag 0, falls through to this branch and returns the
        // raw string unchanged as Ok.
        return FSharpResult<object, string>.NewOk(value);
    }
  }

  /// <summary>
  /// When the URI lookup misses, the result is Error "Unknown type" and the value string is never
  /// examined. When it hits, the result is whatever tryParseXsValue returns.
  /// </summary>
  public static FSharpResult<object, string> tryParseXsValueWithTypeUri(string xsTypeUri, string value)
  {
    FSharpValueOption<XsType> fSharpValueOption = tryParseXsUri(xsTypeUri);
    FSharpResult<object, string> result;
    if (fSharpValueOption.IsSome)
    {
      XsType xsType = fSharpValueOption.Value;
      result = tryParseXsValue(xsType, value);
    }
    else
    {
      result = FSharpResult<object, string>.NewError("Unknown type");
    }
    return result;
  }

  /// <summary>
  /// This singleton wraps XsType.StandardName as an F# function object, so it can be passed
  /// wherever an FSharpFunc from XsType to string is expected.
  /// </summary>
  [Serializable]
  internal sealed class StandardNameSelector : FSharpFunc<XsType, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StandardNameSelector()
    {
    }

    public override string Invoke(XsType xsType)
    {
      return XsType.StandardName(xsType);
    }

    internal static readonly StandardNameSelector StandardNameSelectorInstance = new StandardNameSelector();
  }

  /// <summary>
  /// This builds the prefixed form by joining "xs", a colon and the standard name, so a type named
  /// N yields "xs:N".
  /// </summary>
  [Serializable]
  internal sealed class QNameSelector : FSharpFunc<XsType, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal QNameSelector()
    {
    }

    public override string Invoke(XsType xsType)
    {
      string text = XsType.StandardName(xsType);
      return "xs" + ":" + text;
    }

    internal static readonly QNameSelector QNameSelectorInstance = new QNameSelector();
  }

  /// <summary>
  /// This static form gives the same "xs:" prefixed name as QNameSelector.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
  internal static class PrefixedQNameFunction
  {
    internal static string Invoke(XsType typ)
    {
      string text = XsType.StandardName(typ);
      return "xs" + ":" + text;
    }
  }

  /// <summary>
  /// This returns its argument unchanged.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
  internal static class XsTypeIdentity
  {
    internal static XsType Invoke(XsType typ)
    {
      return typ;
    }
  }

  /// <summary>
  /// The XML Schema namespace, which already ends in '#', is joined directly to the standard name,
  /// so a type named N yields that namespace followed by N.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
  internal static class XsTypeUriFunction
  {
    internal static string Invoke(XsType typ)
    {
      string text = XsType.StandardName(typ);
      return "http://www.w3.org/2001/XMLSchema#" + text;
    }
  }

  /// <summary>
  /// This identity function behaves the same as XsTypeIdentity.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
  internal static class XsTypePassThrough
  {
    internal static XsType Invoke(XsType typ)
    {
      return typ;
    }
  }
}
