/*
 * Provides small helpers that turn JSON elements, strings and F# union types into F# value
 * options, so a failed match or parse comes back as ValueNone. The JSON helpers wrap
 * System.Text.Json getters, and the string helpers wrap the .NET TryParse methods with either the
 * invariant or the current culture. The reflection helpers list the cases of an F# union and read
 * attributes placed on union cases. A static constructor fills the shared PrismEnv settings in a
 * fixed order and records its progress in a stage counter. The file also holds DeviceId builder
 * steps and a helper that climbs directory levels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using Microsoft.FSharp.Collections;

namespace Vallavan.Basis
{
  public static partial class JsonActivePatterns
  {
    /// <summary>
    /// GetString returns null for a JSON null and throws InvalidOperationException for any kind
    /// other than String or Null. TryAsString avoids that throw.
    /// </summary>
    public static string AsString(System.Text.Json.JsonElement element)
    {
      return element.GetString();
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<string> TryAsString(System.Text.Json.JsonElement element)
    {
      // Only a String kind yields a value. A JSON null, number or other kind gives ValueNone, so
      // null is never wrapped.
      switch (element.ValueKind)
      {
        case System.Text.Json.JsonValueKind.String:
          return Microsoft.FSharp.Core.FSharpValueOption<string>.NewValueSome(element.GetString());
        default:
          return Microsoft.FSharp.Core.FSharpValueOption<string>.ValueNone;
      }
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<bool> TryAsBool(System.Text.Json.JsonElement element)
    {
      // Matches only the JSON literals true and false. The string "true" is a String kind, so it
      // gives ValueNone.
      switch (element.ValueKind)
      {
        case System.Text.Json.JsonValueKind.True:
          return Microsoft.FSharp.Core.FSharpValueOption<bool>.NewValueSome(true);
        case System.Text.Json.JsonValueKind.False:
          return Microsoft.FSharp.Core.FSharpValueOption<bool>.NewValueSome(false);
        default:
          return Microsoft.FSharp.Core.FSharpValueOption<bool>.ValueNone;
      }
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<short> TryAsInt16(System.Text.Json.JsonElement element)
    {
      short num;
      // TryGetInt16 and the other numeric getters below throw InvalidOperationException unless
      // ValueKind is Number, so callers must check the kind first. For a number, a fraction or an
      // out-of-range value gives false. For example, 40000 or 1.5 gives ValueNone.
      if (element.TryGetInt16(out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<short>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<short>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<int> TryAsInt32(System.Text.Json.JsonElement element)
    {
      int num;
      if (element.TryGetInt32(out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<int>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<int>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<long> TryAsInt64(System.Text.Json.JsonElement element)
    {
      long r;
      if (element.TryGetInt64(out r))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<long>.NewValueSome(r);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<long>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<decimal> TryAsDecimal(System.Text.Json.JsonElement element)
    {
      decimal num;
      // Succeeds for any JSON number that fits in decimal, including fractions such as 12.75.
      if (element.TryGetDecimal(out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<decimal>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<decimal>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<ushort> TryAsUInt16(System.Text.Json.JsonElement element)
    {
      ushort num;
      if (element.TryGetUInt16(out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<ushort>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<ushort>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<uint> TryAsUInt32(System.Text.Json.JsonElement element)
    {
      uint num;
      if (element.TryGetUInt32(out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<uint>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<uint>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<ulong> TryAsUInt64(System.Text.Json.JsonElement element)
    {
      ulong r;
      if (element.TryGetUInt64(out r))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<ulong>.NewValueSome(r);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<ulong>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<double> TryAsDouble(System.Text.Json.JsonElement element)
    {
      double num;
      if (element.TryGetDouble(out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<double>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<double>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<DateTime> TryAsDateTime(System.Text.Json.JsonElement element)
    {
      DateTime dateTime;
      // The DateTime, DateTimeOffset and Guid getters require a String kind. A string not in the
      // format the getter accepts gives ValueNone rather than an exception.
      if (element.TryGetDateTime(out dateTime))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<DateTime>.NewValueSome(dateTime);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<DateTime>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<DateTimeOffset> TryAsDateTimeOffset(
      System.Text.Json.JsonElement element)
    {
      DateTimeOffset dateTimeOffset;
      if (element.TryGetDateTimeOffset(out dateTimeOffset))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<DateTimeOffset>.NewValueSome(dateTimeOffset);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<DateTimeOffset>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<Guid> TryAsGuid(System.Text.Json.JsonElement element)
    {
      Guid guid;
      if (element.TryGetGuid(out guid))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Guid>.NewValueSome(guid);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<Guid>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<byte> TryAsByte(System.Text.Json.JsonElement element)
    {
      byte b;
      // Numbers outside 0..255 give ValueNone. For example, 300 or -1 does.
      if (element.TryGetByte(out b))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<byte>.NewValueSome(b);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<byte>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<sbyte> TryAsSByte(System.Text.Json.JsonElement element)
    {
      sbyte b;
      if (element.TryGetSByte(out b))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<sbyte>.NewValueSome(b);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<sbyte>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<System.Text.Json.JsonElement.ArrayEnumerator> TryEnumerateArray(
      System.Text.Json.JsonElement element)
    {
      // The enumerator reads from the element's parent JsonDocument, so it is only valid while
      // that document is not disposed.
      switch (element.ValueKind)
      {
        case System.Text.Json.JsonValueKind.Array:
          return Microsoft.FSharp.Core.FSharpValueOption<System.Text.Json.JsonElement.ArrayEnumerator>.NewValueSome(element.EnumerateArray());
        default:
          return Microsoft.FSharp.Core.FSharpValueOption<System.Text.Json.JsonElement.ArrayEnumerator>.ValueNone;
      }
    }
    /// <summary>
    /// The unit parameter is ignored. NameEquals does an exact, case-sensitive comparison against
    /// the unescaped property name.
    /// </summary>
    public static bool PropertyNameMatches(
      System.ReadOnlySpan<char> propertyName,
      System.Text.Json.JsonProperty property,
      Unit unit)
    {
      return property.NameEquals(propertyName);
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<System.Text.Json.JsonElement> TryGetProperty(
      System.ReadOnlySpan<char> propertyName,
      System.Text.Json.JsonElement element)
    {
      System.Text.Json.JsonElement value;
      // The element must be an Object or JsonElement throws InvalidOperationException. Matching is
      // case-sensitive, and when a name appears more than once, the last definition is returned.
      if (element.TryGetProperty(propertyName, out value))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<System.Text.Json.JsonElement>.NewValueSome(value);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<System.Text.Json.JsonElement>.ValueNone;
    }
  }

  public static class InvariantCultureStringActivePatterns
  {
    public static Microsoft.FSharp.Core.FSharpValueOption<bool> TryParseBool(string str)
    {
      bool flag;
      // bool.TryParse ignores case and surrounding whitespace, so " TRUE " parses, but "1" and
      // "yes" do not.
      if (bool.TryParse(str, out flag))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<bool>.NewValueSome(flag);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<bool>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<int> TryParseInt32(string str)
    {
      int num;
      // NumberStyles.Any also accepts whitespace, thousands separators, parentheses, exponents and
      // a zero fraction. For example, "1,000" gives 1000, "(5)" gives -5 and "2.0" gives 2, while
      // "2.5" fails.
      if (int.TryParse(str, System.Globalization.NumberStyles.Any, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture, out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<int>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<int>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<long> TryParseInt64(string str)
    {
      long r;
      if (long.TryParse(str, System.Globalization.NumberStyles.Any, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture, out r))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<long>.NewValueSome(r);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<long>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<double> TryParseDouble(string str)
    {
      double num;
      // With the invariant culture, "." is always the decimal point, so "1.5" gives 1.5 whatever
      // the machine's culture is.
      if (double.TryParse(str, System.Globalization.NumberStyles.Any, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture, out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<double>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<double>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<Serilog.Events.LogEventLevel> TryParseLogEventLevel(string str)
    {
      Serilog.Events.LogEventLevel logEventLevel;
      // Enum.TryParse ignores case, so "warning" and "WARNING" both match. Numeric strings also
      // parse here, before the single-letter checks below are reached.
      if (Enum.TryParse<Serilog.Events.LogEventLevel>(str, true, out logEventLevel))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Serilog.Events.LogEventLevel>.NewValueSome(logEventLevel);
      }
      // Single-letter shorthands are tried only after full names fail. They cover F, E, W, I, D
      // and V in either case, and any other letter gives ValueNone.
      if (string.Equals(str, "F") || string.Equals(str, "f"))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Serilog.Events.LogEventLevel>.NewValueSome(Serilog.Events.LogEventLevel.Fatal);
      }
      if (string.Equals(str, "E") || string.Equals(str, "e"))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Serilog.Events.LogEventLevel>.NewValueSome(Serilog.Events.LogEventLevel.Error);
      }
      if (string.Equals(str, "W") || string.Equals(str, "w"))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Serilog.Events.LogEventLevel>.NewValueSome(Serilog.Events.LogEventLevel.Warning);
      }
      if (string.Equals(str, "I") || string.Equals(str, "i"))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Serilog.Events.LogEventLevel>.NewValueSome(Serilog.Events.LogEventLevel.Information);
      }
      if (string.Equals(str, "D") || string.Equals(str, "d"))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Serilog.Events.LogEventLevel>.NewValueSome(Serilog.Events.LogEventLevel.Debug);
      }
      if (string.Equals(str, "V") || string.Equals(str, "v"))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Serilog.Events.LogEventLevel>.NewValueSome(Serilog.Events.LogEventLevel.Verbose);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<Serilog.Events.LogEventLevel>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<System.TimeSpan> TryParseMilliseconds(string str)
    {
      Microsoft.FSharp.Core.FSharpValueOption<int> fSharpValueOption;
      // Negative numbers are rejected even though they parse. For example, "250" gives 250 ms,
      // "1,500" gives 1500 ms through NumberStyles.Any, and "-1" gives ValueNone.
      if ((fSharpValueOption = Vallavan.Basis.InvariantCultureStringActivePatterns.TryParseInt32(str)).IsSome && fSharpValueOption.Value >= 0)
      {
        int num = fSharpValueOption.Value;
        return Microsoft.FSharp.Core.FSharpValueOption<System.TimeSpan>.NewValueSome(System.TimeSpan.FromMilliseconds((double)num));
      }
      return Microsoft.FSharp.Core.FSharpValueOption<System.TimeSpan>.ValueNone;
    }
  }
  public static class StringActivePatterns
  {
    public static bool EqualsOrdinal(string str, string arg)
    {
      return string.Equals(str, arg, System.StringComparison.Ordinal);
    }
    public static bool EqualsOrdinalIgnoreCase(string str, string arg)
    {
      return string.Equals(str, arg, System.StringComparison.OrdinalIgnoreCase);
    }
    public static bool EqualsInvariantCulture(string str, string arg)
    {
      return string.Equals(str, arg, System.StringComparison.InvariantCulture);
    }
    public static bool EqualsInvariantCultureIgnoreCase(string str, string arg)
    {
      return string.Equals(str, arg, System.StringComparison.InvariantCultureIgnoreCase);
    }
  }
  public static class PrimitiveTypeParsers
  {
    /// <summary>
    /// Unlike InvariantCultureStringActivePatterns, these span parsers use the default number
    /// styles and the current culture. The same text can therefore parse differently on machines
    /// with different regional settings.
    /// </summary>
    public static Microsoft.FSharp.Core.FSharpValueOption<bool> tryBoolean(System.ReadOnlySpan<char> str)
    {
      bool flag;
      if (bool.TryParse(str, out flag))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<bool>.NewValueSome(flag);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<bool>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<int> tryInt32(System.ReadOnlySpan<char> str)
    {
      int num;
      // The default integer style allows only whitespace and a leading sign. "1,000" and "2.0"
      // give ValueNone here, while the invariant TryParseInt32 accepts both.
      if (int.TryParse(str, out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<int>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<int>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<long> tryInt64(System.ReadOnlySpan<char> str)
    {
      long r;
      if (long.TryParse(str, out r))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<long>.NewValueSome(r);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<long>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<float> trySingle(System.ReadOnlySpan<char> str)
    {
      float num;
      // The current culture decides the decimal separator. With a comma-decimal culture, "1,5"
      // parses as 1.5.
      if (float.TryParse(str, out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<float>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<float>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<double> tryDouble(System.ReadOnlySpan<char> str)
    {
      double num;
      if (double.TryParse(str, out num))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<double>.NewValueSome(num);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<double>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<Guid> tryGuid(System.ReadOnlySpan<char> str)
    {
      Guid guid;
      if (Guid.TryParse(str, out guid))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Guid>.NewValueSome(guid);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<Guid>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<Uri> tryUri(string str)
    {
      Uri uri;
      // RelativeOrAbsolute accepts plain text as a relative reference. For example, "abc" yields a
      // relative Uri, so success does not imply an absolute address.
      if (Uri.TryCreate(str, System.UriKind.RelativeOrAbsolute, out uri))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Uri>.NewValueSome(uri);
      }
      return Microsoft.FSharp.Core.FSharpValueOption<Uri>.ValueNone;
    }
    public static Microsoft.FSharp.Core.FSharpValueOption<Uri> tryNonEmptyUri(string str)
    {
      // Blank or whitespace-only text is rejected before tryUri runs, because the
      // relative-reference rule would otherwise let it through.
      if (string.IsNullOrWhiteSpace(str))
      {
        return Microsoft.FSharp.Core.FSharpValueOption<Uri>.ValueNone;
      }
      return Vallavan.Basis.PrimitiveTypeParsers.tryUri(str);
    }
  }
  public static class Reflection
  {
    /// <summary>
    /// Produces one value per union case in declaration order. Seq.map is lazy, so every
    /// enumeration builds fresh values.
    /// </summary>
    public static IEnumerable<T> getAllUnionCases<T>()
    {
      // Passing null for the binding flags uses the default lookup, which covers public cases.
      UnionCaseInfo[] unionCases = FSharpType.GetUnionCases(typeof(T), (FSharpOption<System.Reflection.BindingFlags>)null);
      return SeqModule.Map<UnionCaseInfo, T>(UnionCaseFactory<T>.Instance, unionCases);
    }

    public static FSharpOption<TAttr> tryGetUnionCaseAttribute<T, TAttr>(T value)
      where TAttr : Attribute
    {
      // GetUnionFields returns the case info and the field values. Only the case info is used, to
      // read attributes declared on that case.
      var tuple = FSharpValue.GetUnionFields(value, typeof(T), (FSharpOption<System.Reflection.BindingFlags>)null);
      object[] attributes = tuple.Item1.GetCustomAttributes(typeof(TAttr));
      // When several attributes match, the first in the array is returned. An F# None is a null
      // reference, which is why null is returned when none match.
      FSharpOption<object> head = SeqModule.TryHead<object>(attributes);
      if (head == null)
      {
        return null;
      }
      return FSharpOption<TAttr>.Some(
          Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<TAttr>(head.Value));
    }
    /// <summary>
    /// Subclasses FSharpFunc so the case-to-value conversion can be passed straight to
    /// SeqModule.Map without allocating a closure per call.
    /// </summary>
    [Serializable]
    internal sealed class UnionCaseFactory<T> : FSharpFunc<UnionCaseInfo, T>
    {
      [DebuggerNonUserCode]
      internal UnionCaseFactory()
      {
      }

      public override T Invoke(UnionCaseInfo x)
      {
        // The field array has one null slot per declared field, so any case with fields is built
        // with null for every field.
        return Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<T>(FSharpValue.MakeUnion(x, ArrayModule.ZeroCreate<object>(x.GetFields().Length), (FSharpOption<System.Reflection.BindingFlags>)null));
      }
      /// <summary>
      /// A single shared instance per T is reused by every getAllUnionCases call.
      /// </summary>
      internal static readonly Vallavan.Basis.Reflection.UnionCaseFactory<T> Instance = new Vallavan.Basis.Reflection.UnionCaseFactory<T>();
    }
  }
}
namespace Vallavan.Basis
{
    internal static class PrivateReflection
    {
      /// <summary>
      /// Uses the same case-listing logic as Reflection.getAllUnionCases, with its own factory
      /// type, and is visible only inside the assembly.
      /// </summary>
      internal static IEnumerable<T> getAllUnionCases<T>()
      {
        UnionCaseInfo[] unionCases = FSharpType.GetUnionCases(typeof(T), (FSharpOption<System.Reflection.BindingFlags>)null);
        return SeqModule.Map<UnionCaseInfo, T>(UnionCaseMaker<T>.Instance, unionCases);
      }

      [Serializable]
      internal sealed class UnionCaseMaker<T> : FSharpFunc<UnionCaseInfo, T>
      {
        [DebuggerNonUserCode]
        internal UnionCaseMaker()
        {
        }

        public override T Invoke(UnionCaseInfo x)
        {
          return Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<T>(FSharpValue.MakeUnion(x, ArrayModule.ZeroCreate<object>(x.GetFields().Length), (FSharpOption<System.Reflection.BindingFlags>)null));
        }
        internal static readonly Vallavan.Basis.PrivateReflection.UnionCaseMaker<T> Instance = new Vallavan.Basis.PrivateReflection.UnionCaseMaker<T>();
      }
    }
}
namespace App.SuspendableEvents
{
  internal static class PrismEnvInitializer
  {
    internal static int InitStage;

    /// <summary>
    /// The runtime runs this once, on first use of the class. initializationStage is raised after
    /// each setting, so if a step throws, the stage shows the last step that finished. For example,
    /// a failure while reading the version leaves the stage at 2.
    /// </summary>
    static PrismEnvInitializer()
    {
      Vallavan.Basis.PrismEnv.target = Vallavan.Basis.PrismTargetEnvironment.ReleaseMilestone;
      Vallavan.Basis.PrismEnv.initializationStage = 1;
      // The trace must be created before later steps, so that anything they log can use it.
      Vallavan.Basis.PrismEnv.trace = new Vallavan.Basis.Trace<Vallavan.Basis.PrismEnv>(Vallavan.Basis.PrismActivitySources.activitySource);
      Vallavan.Basis.PrismEnv.initializationStage = 2;
      Vallavan.Basis.PrismEnv.productVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
      Vallavan.Basis.PrismEnv.initializationStage = 3;
      // The end-user flag below reads both target and this CI flag, so both must be assigned
      // first.
      Vallavan.Basis.PrismEnv.isContinuousIntegration = Vallavan.Basis.EnvironmentVariables.ContinuousIntegration;
      Vallavan.Basis.PrismEnv.initializationStage = 4;
      bool isPotentialEndUserEnvironment;
      // The flag is true only for a ReleaseMilestone target outside continuous integration. A CI
      // run of a release build gives false.
      if (Vallavan.Basis.PrismEnv.target.Equals(Vallavan.Basis.PrismTargetEnvironment.ReleaseMilestone))
      {
        isPotentialEndUserEnvironment = !Vallavan.Basis.PrismEnv.isContinuousIntegration;
      }
      else
      {
        isPotentialEndUserEnvironment = false;
      }
      Vallavan.Basis.PrismEnv.isPotentialEndUserEnvironment = isPotentialEndUserEnvironment;
      Vallavan.Basis.PrismEnv.initializationStage = 5;
      Vallavan.Basis.PrismEnv.suppressExceptionDialogs = 0;
      Vallavan.Basis.PrismEnv.initializationStage = 6;
    }

    [Serializable]
    internal static class AddWindowsDeviceIdStep
    {
      internal static void Invoke(
        DeviceId.WindowsDeviceIdBuilder x)
      {
        // AddWindowsDeviceId adds a component to the builder it is given. The value it returns is
        // discarded because the builder x itself has been updated.
        var dummy = DeviceId.WindowsDeviceIdBuilderExtensions.AddWindowsDeviceId(x);
      }
    }

    [Serializable]
    internal static class AddMachineGuidStep
    {
      internal static void Invoke(
        DeviceId.WindowsDeviceIdBuilder x)
      {
        var dummy = DeviceId.WindowsDeviceIdBuilderExtensions.AddMachineGuid(x);
      }
    }

    [Serializable]
    internal static class AddRegistryProductIdStep
    {
      internal static void Invoke(
        DeviceId.WindowsDeviceIdBuilder builder)
      {
        // Registry64 reads the 64-bit view of HKLM, so a 32-bit process still sees the real
        // CurrentVersion key instead of a redirected one.
        var dummy = DeviceId.WindowsDeviceIdBuilderExtensions.AddRegistryValue(builder, "Software\\Microsoft\\Windows NT\\CurrentVersion", Microsoft.Win32.RegistryView.Registry64, Microsoft.Win32.RegistryHive.LocalMachine, "ProductId");
      }
    }
  }
}
namespace Vallavan.Basis
{
  public static class PathOperators
  {
    /// <summary>
    /// Climbs one parent directory per step. For example, AncestorPath(2, "C:\a\b\c") gives "C:\a".
    /// When steps is 0 or negative, the path is returned unchanged and is not resolved to a full
    /// path.
    /// </summary>
    public static string AncestorPath(int steps, string path)
    {
      while (true)
      {
        if (steps > 0)
        {
          int steps1 = steps - 1;
          // DirectoryInfo resolves a relative path against the current directory, so the result is
          // absolute once a step is taken. At the root, Parent is null and this line throws
          // NullReferenceException, so steps must not exceed the path's depth.
          path = new DirectoryInfo(path).Parent.FullName;
          steps = steps1;
        }
        else
          break;
      }
      return path;
    }
  }
}
