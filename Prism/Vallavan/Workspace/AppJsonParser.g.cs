using Vallavan.Basis;
using Vallavan.Basis.Json;
using System;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Text.Json;


namespace Vallavan.Workspace;

using Microsoft.FSharp.Core;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static class JsonEnvTypeExtensions
{
  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 2 })]
  public static FSharpValueOption<string> TryGetString(global::System.Text.Json.JsonElement json, string name, ImmutableDictionary<string, AppExpression> env)
  {
    FSharpValueOption<JsonElement> propertyValue1 = JsonExtensions.tryProperty(json, name);
    if (propertyValue1.Tag != 0)
    {
      JsonElement propertyValue2 = propertyValue1.Item;
      AppPropertyValue<JsonElement> appPropertyValue = AppPropertyHelpers.toAppPropertyValue(propertyValue2);
      if (appPropertyValue is AppPropertyValue<JsonElement>.Expression)
      {
        AppPropertyValue<JsonElement>.Expression expression = (AppPropertyValue<JsonElement>.Expression) appPropertyValue;
        AppExpression propertyExpression = expression.item;
        AppExpression appExpression = AppExpressionEvaluator.evaluatePropertyExpression(propertyExpression, env);
        return FSharpValueOption<string>.NewValueSome(appExpression.ToEvaluatedString());
      }
      AppPropertyValue<JsonElement>.Element element = (AppPropertyValue<JsonElement>.Element) appPropertyValue;
      JsonElement jsonElement = element.item;
      return JsonExtensions.tryStringValue(jsonElement);
    }
    return FSharpValueOption<string>.ValueNone;
  }

  internal static string ThrowStringNotFound(string name, Unit unitVar)
  {
    Exception exception = new Exception("Property '" + name + "': Could not find or parse string");
    throw exception;
  }

  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 2 })]
  public static string GetString(global::System.Text.Json.JsonElement json, string name, ImmutableDictionary<string, AppExpression> env)
  {
    FSharpValueOption<string> first = TryGetString(json, name, env);
    if (first.Tag == 0)
      return JsonEnvTypeExtensions.ThrowStringNotFound(name, (Unit) null);
    else
      return first.Item;
  }

  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 2 })]
  public static FSharpValueOption<int> TryGetInt32(global::System.Text.Json.JsonElement json, string name, ImmutableDictionary<string, AppExpression> env)
  {
    FSharpValueOption<JsonElement> propertyValue1 = JsonExtensions.tryProperty(json, name);
    if (propertyValue1.Tag != 0)
    {
      JsonElement propertyValue2 = propertyValue1.Item;
      AppPropertyValue<JsonElement> appPropertyValue = AppPropertyHelpers.toAppPropertyValue(propertyValue2);
      if (appPropertyValue is AppPropertyValue<JsonElement>.Expression)
      {
        AppPropertyValue<JsonElement>.Expression expression = (AppPropertyValue<JsonElement>.Expression) appPropertyValue;
        AppExpression propertyExpression = expression.item;
        AppExpression appExpression = AppExpressionEvaluator.evaluatePropertyExpression(propertyExpression, env);
        return PrimitiveTypeParsers.tryInt32(appExpression.ToEvaluatedString().AsSpan());
      }
      AppPropertyValue<JsonElement>.Element element = (AppPropertyValue<JsonElement>.Element) appPropertyValue;
      JsonElement jsonElement = element.item;
      return JsonExtensions.tryInt32(jsonElement);
    }
    return FSharpValueOption<int>.ValueNone;
  }

  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 2 })]
  public static FSharpValueOption<bool> TryGetBoolean(global::System.Text.Json.JsonElement json, string name, ImmutableDictionary<string, AppExpression> env)
  {
    FSharpValueOption<JsonElement> propertyValue1 = JsonExtensions.tryProperty(json, name);
    if (propertyValue1.Tag != 0)
    {
      JsonElement propertyValue2 = propertyValue1.Item;
      AppPropertyValue<JsonElement> appPropertyValue = AppPropertyHelpers.toAppPropertyValue(propertyValue2);
      if (appPropertyValue is AppPropertyValue<JsonElement>.Expression)
      {
        AppPropertyValue<JsonElement>.Expression expression = (AppPropertyValue<JsonElement>.Expression) appPropertyValue;
        AppExpression propertyExpression = expression.item;
        AppExpression appExpression = AppExpressionEvaluator.evaluatePropertyExpression(propertyExpression, env);
        return PrimitiveTypeParsers.tryBoolean(appExpression.ToEvaluatedString().AsSpan());
      }
      AppPropertyValue<JsonElement>.Element element = (AppPropertyValue<JsonElement>.Element) appPropertyValue;
      JsonElement jsonElement = element.item;
      return JsonExtensions.tryBool(jsonElement);
    }
    return FSharpValueOption<bool>.ValueNone;
  }

  internal static int ThrowInt32NotFound(string name, Unit unitVar)
  {
    Exception exception = new Exception("Property '" + name + "': Could not find or parse int32");
    throw exception;
  }

  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 2 })]
  public static int GetInt32(global::System.Text.Json.JsonElement json, string name, ImmutableDictionary<string, AppExpression> env)
  {
    FSharpValueOption<int> first = TryGetInt32(json, name, env);
    if (first.Tag == 0)
      return JsonEnvTypeExtensions.ThrowInt32NotFound(name, (Unit) null);
    else
      return first.Item;
  }

  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 2 })]
  public static FSharpValueOption<Guid> TryGetGuid(global::System.Text.Json.JsonElement json, string name, ImmutableDictionary<string, AppExpression> env)
  {
    FSharpValueOption<JsonElement> propertyValue1 = JsonExtensions.tryProperty(json, name);
    if (propertyValue1.Tag != 0)
    {
      JsonElement propertyValue2 = propertyValue1.Item;
      AppPropertyValue<JsonElement> appPropertyValue = AppPropertyHelpers.toAppPropertyValue(propertyValue2);
      if (appPropertyValue is AppPropertyValue<JsonElement>.Expression)
      {
        AppPropertyValue<JsonElement>.Expression expression = (AppPropertyValue<JsonElement>.Expression) appPropertyValue;
        AppExpression propertyExpression = expression.item;
        AppExpression appExpression = AppExpressionEvaluator.evaluatePropertyExpression(propertyExpression, env);
        return PrimitiveTypeParsers.tryGuid(appExpression.ToEvaluatedString().AsSpan());
      }
      AppPropertyValue<JsonElement>.Element element = (AppPropertyValue<JsonElement>.Element) appPropertyValue;
      JsonElement jsonElement = element.item;
      return JsonExtensions.tryGuidValue(jsonElement);
    }
    return FSharpValueOption<Guid>.ValueNone;
  }

  [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 2 })]
  public static FSharpValueOption<Uri> TryGetUri(global::System.Text.Json.JsonElement json, string name, ImmutableDictionary<string, AppExpression> env)
  {
    FSharpValueOption<string> first = TryGetString(json, name, env);
    if (first.Tag != 0)
      return PrimitiveTypeParsers.tryUri(first.Item);
    else
      return FSharpValueOption<Uri>.ValueNone;
  }
}

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class AppPropertyHelpers
{
  public static AppPropertyValue<JsonElement> toAppPropertyValue(JsonElement element)
  {
    switch (element.ValueKind)
    {
      case JsonValueKind.Array:
      case JsonValueKind.False:
      case JsonValueKind.Null:
      case JsonValueKind.Number:
      case JsonValueKind.Object:
      case JsonValueKind.True:
      case JsonValueKind.Undefined:
        return AppPropertyValue<JsonElement>.NewElement(element);
      case JsonValueKind.String:
        string s = element.ToString();
        return AppPropertyValue<JsonElement>.NewExpression(AppExpressionParser.parse(s));
      default:
        throw new MatchFailureException("C:\\workspace\\repos\\vallavan-prism\\PrismForAL\\src\\Workspace\\AppJsonParser.fs", 15, 14);
    }
  }
}
