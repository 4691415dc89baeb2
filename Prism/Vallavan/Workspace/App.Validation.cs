using System;
using System.Buffers;
using System.Collections.Immutable;
using System.Text.Json;
using Cysharp.Text;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Basis.Json;
using Vallavan.Workspace;
using Support;

namespace Vallavan.Workspace
{
    public static partial class AppJsonPropertyValueModule
    {
        /// <summary>
        /// Expression values are evaluated against env and always yield Some with the evaluated
        /// text; any other value is cast to the Element case, so a value of a third case would
        /// throw InvalidCastException.
        /// </summary>
        public static FSharpValueOption<string> tryString(ImmutableDictionary<string, AppExpression> env, AppPropertyValue<JsonElement> value)
        {
            if (value is AppPropertyValue<JsonElement>.Expression expression)
            {
                return FSharpValueOption<string>.NewValueSome(AppExpressionEvaluator.evaluatePropertyExpression(expression.Item, env).ToEvaluatedString());
            }

            var prim = (AppPropertyValue<JsonElement>.Element)value;
            return JsonExtensions.tryString(prim.Item);
        }

        /// <summary>
        /// The two inputs are parsed differently: an expression is evaluated to text and parsed by
        /// PrimitiveTypeParsers.tryBoolean, while a JSON element is read directly.
        /// </summary>
        public static FSharpValueOption<bool> tryBoolean(ImmutableDictionary<string, AppExpression> env, AppPropertyValue<JsonElement> value)
        {
            if (value is AppPropertyValue<JsonElement>.Expression expression)
            {
                return PrimitiveTypeParsers.tryBoolean(AppExpressionEvaluator.evaluatePropertyExpression(expression.Item, env).ToEvaluatedString());
            }

            var prim = (AppPropertyValue<JsonElement>.Element)value;
            // Only the JSON true and false tokens count, so a JSON string such as "true" or the
            // number 1 gives ValueNone rather than a parsed value.
            return prim.Item.ValueKind is JsonValueKind.True or JsonValueKind.False ? FSharpValueOption<bool>.NewValueSome(prim.Item.GetBoolean()) : FSharpValueOption<bool>.ValueNone;
        }

        /// <summary>
        /// An expression is evaluated to text and parsed as a Guid; a JSON element is handed to
        /// JsonExtensions.tryGuid.
        /// </summary>
        public static FSharpValueOption<Guid> tryGuid(ImmutableDictionary<string, AppExpression> env, AppPropertyValue<JsonElement> value)
        {
            if (value is AppPropertyValue<JsonElement>.Expression expression)
            {
                return PrimitiveTypeParsers.tryGuid(AppExpressionEvaluator.evaluatePropertyExpression(expression.Item, env).ToEvaluatedString());
            }

            var prim = (AppPropertyValue<JsonElement>.Element)value;
            return JsonExtensions.tryGuid(prim.Item);
        }

        /// <summary>
        /// The expression path uses tryNonEmptyUri while the element path uses
        /// JsonExtensions.tryUri, so the two inputs may not accept the same set of strings.
        /// </summary>
        public static FSharpValueOption<Uri> tryUri(ImmutableDictionary<string, AppExpression> env, AppPropertyValue<JsonElement> value)
        {
            if (value is AppPropertyValue<JsonElement>.Expression expression)
            {
                return PrimitiveTypeParsers.tryNonEmptyUri(AppExpressionEvaluator.evaluatePropertyExpression(expression.Item, env).ToEvaluatedString());
            }

            var prim = (AppPropertyValue<JsonElement>.Element)value;
            return JsonExtensions.tryUri(prim.Item);
        }

        /// <summary>
        /// Takes no environment and evaluates nothing: an Expression value always gives ValueNone,
        /// even if it would evaluate to valid JSON text.
        /// </summary>
        public static FSharpValueOption<JsonElement> tryElement(AppPropertyValue<JsonElement> value)
        {
            if (value is AppPropertyValue<JsonElement>.Element prim)
            {
                return FSharpValueOption<JsonElement>.NewValueSome(prim.Item);
            }

            return FSharpValueOption<JsonElement>.ValueNone;
        }
    }

    public static partial class AppExpressionEvaluator
    {
        /// <summary>
        /// Ordinal and case-insensitive, so "Ver" and "ver" name the same variable under this
        /// comparer regardless of culture.
        /// </summary>
        public static StringComparer variableNameComparer => VariableNameCache.VariableNameComparer;

        /// <summary>
        /// Concatenates the segments in order into one string, using a literal's text as is and a
        /// bound variable's value (Item2); for example Literal "v" followed by a variable bound to
        /// "1.2" gives "v1.2".
        /// </summary>
        internal static string mergeSegments(ImmutableArray<AppExpressionSegment> segments)
        {
            var builder = ZString.CreateUtf8StringBuilder();
            try
            {
                foreach (var segment in segments)
                {
                    if (segment is AppExpressionSegment.Var varSegment)
                    {
                        var variable = varSegment.Item;
                        // A free variable has no value to contribute, so the whole merge fails
                        // with an exception instead of returning partial text.
                        if (variable.Tag == AppVariable.Tags.Free)
                        {
                            throw new Exception("Cannot merge due to free variable " + variable.Item);
                        }

                        builder.Append(variable.Item2);
                    }
                    else
                    {
                        builder.Append(((AppExpressionSegment.Literal)segment).Item);
                    }
                }

                return builder.ToString();
            }
            finally
            {
                // Disposing in finally releases the pooled builder buffer on both the normal
                // return and the free-variable exception.
                builder.Dispose();
            }
        }

        /// <summary>
        /// Resolves free variables one pass at a time and returns Some with a new expression only
        /// when at least one segment was replaced; None means either nothing needed resolving or
        /// nothing could be resolved, so callers cannot tell these apart from the result alone.
        /// </summary>
        public static FSharpOption<AppExpression> evaluateExpression(AppExpression expr, ImmutableDictionary<string, AppExpression> env)
        {
            // When every segment already reports IsBound there is nothing to substitute, so no
            // array is rented.
            if (Block.forall(FuncConvert.FromFunc<AppExpressionSegment, bool>(segment => segment.IsBound), expr.Segments))
            {
                return FSharpOption<AppExpression>.None;
            }

            // ArrayPool may hand back a larger array than requested, so all work is limited to a
            // span of exactly Segments.Length elements.
            var rented = ArrayPool<AppExpressionSegment>.Shared.Rent(expr.Segments.Length);
            try
            {
                var segments = rented.AsSpan(0, expr.Segments.Length);
                // The segments are copied so replacements can be made in place without touching
                // the original immutable array.
                expr.Segments.AsSpan().CopyTo(segments);

                var changed = false;
                for (var i = 0; i < segments.Length; i++)
                {
                    if (segments[i] is not AppExpressionSegment.Var varSegment)
                    {
                        continue;
                    }

                    var variable = varSegment.Item;
                    if (variable.Tag != AppVariable.Tags.Free)
                    {
                        continue;
                    }

                    // A process environment variable takes precedence: the env dictionary is only
                    // consulted when no environment variable of that name exists.
                    var environmentValue = Environment.GetEnvironmentVariable(variable.Name);
                    if (environmentValue == null)
                    {
                        // A name absent from env leaves the segment free; the lookup follows
                        // whatever comparer env was built with.
                        if (!env.TryGetValue(variable.Name, out var known))
                        {
                            continue;
                        }

                        // The known expression is flattened to a single string; when that yields
                        // null the segment stays free and no change is recorded for it.
                        var merged = tryMergeSegments(known);
                        if (merged == null)
                        {
                            continue;
                        }

                        // The variable is replaced by a bound one holding the flattened text; for
                        // example a free "ver" with env mapping "ver" to an expression merging to
                        // "2.0" becomes Bound("ver", "2.0").
                        segments[i] = AppExpressionSegment.NewVar(AppVariable.NewBound(variable.Name, merged));
                        changed = true;
                    }
                    else
                    {
                        segments[i] = AppExpressionSegment.NewVar(AppVariable.NewBound(variable.Name, environmentValue));
                        changed = true;
                    }
                }

                if (changed)
                {
                    // The span is copied into a new immutable array before the rented buffer goes
                    // back to the pool, so the result does not share pooled storage.
                    return FSharpOption<AppExpression>.Some(new AppExpression(expr.Literal, segments.ToImmutableArray()));
                }

                return FSharpOption<AppExpression>.None;
            }
            finally
            {
                // The array is returned without clearing, so pooled slots still hold segment
                // references until the pool reuses them.
                ArrayPool<AppExpressionSegment>.Shared.Return(rented, false);
            }
        }
    }

    public static class AppExpressionTypeExtensions
    {
        /// <summary>
        /// AssertBound runs first, so parsing only ever sees the evaluated text of a bound
        /// expression; bool.TryParse accepts "true" or "false" in any letter case, with surrounding
        /// whitespace.
        /// </summary>
        public static FSharpValueOption<bool> TryParseBoolean(AppExpression expression)
        {
            expression.AssertBound();
            if (bool.TryParse(expression.ToEvaluatedString(), out var result))
            {
                return FSharpValueOption<bool>.NewValueSome(result);
            }

            return FSharpValueOption<bool>.ValueNone;
        }

        /// <summary>
        /// Also checks AssertBound first; Guid.TryParse accepts the usual formats, such as with or
        /// without hyphens and in braces or parentheses.
        /// </summary>
        public static FSharpValueOption<Guid> TryParseGuid(AppExpression expression)
        {
            expression.AssertBound();
            if (Guid.TryParse(expression.ToEvaluatedString(), out var result))
            {
                return FSharpValueOption<Guid>.NewValueSome(result);
            }

            return FSharpValueOption<Guid>.ValueNone;
        }
    }

    public static class NavxManifestXmlPropertyNames
    {
        /// <summary>
        /// Maps each property case to its manifest XML element name. IdRange maps to null because
        /// it has no element name of its own, HelpBaseUrl shares "Url" with Url, some names differ
        /// from the case names (EULA, ScreenShots), and any unlisted case falls back to "Id".
        /// </summary>
        public static string? GetPropertyXmlName(AppProperty property) => property.Tag switch
        {
            AppProperty.Tags.Id => "Id",
            AppProperty.Tags.Name => "Name",
            AppProperty.Tags.Publisher => "Publisher",
            AppProperty.Tags.Brief => "Brief",
            AppProperty.Tags.Description => "Description",
            AppProperty.Tags.Version => "Version",
            AppProperty.Tags.Eula => "EULA",
            AppProperty.Tags.PrivacyStatement => "PrivacyStatement",
            AppProperty.Tags.Help => "Help",
            AppProperty.Tags.Url => "Url",
            AppProperty.Tags.Logo => "Logo",
            AppProperty.Tags.Dependencies => "Dependencies",
            AppProperty.Tags.Screenshots => "ScreenShots",
            AppProperty.Tags.Platform => "Platform",
            AppProperty.Tags.IdRange => null,
            AppProperty.Tags.IdRanges => "IdRanges",
            AppProperty.Tags.ShowMyCode => "ShowMyCode",
            AppProperty.Tags.ResourceExposurePolicy => "ResourceExposurePolicy",
            AppProperty.Tags.Target => "Target",
            AppProperty.Tags.ContextSensitiveHelpUrl => "ContextSensitiveHelpUrl",
            AppProperty.Tags.HelpBaseUrl => "Url",
            AppProperty.Tags.SupportedLocales => "SupportedLocales",
            AppProperty.Tags.Runtime => "Runtime",
            AppProperty.Tags.Features => "Features",
            AppProperty.Tags.InternalsVisibleTo => "InternalsVisibleTo",
            AppProperty.Tags.CompatibilityId => "CompatibilityId",
            AppProperty.Tags.Application => "Application",
            AppProperty.Tags.PropagateDependencies => "PropagateDependencies",
            AppProperty.Tags.PreprocessorSymbols => "PreprocessorSymbols",
            AppProperty.Tags.ApplicationInsightsKey => "ApplicationInsightsKey",
            AppProperty.Tags.ApplicationInsightsConnectionString => "ApplicationInsightsConnectionString",
            AppProperty.Tags.KeyVaultUrls => "KeyVaultUrls",
            AppProperty.Tags.SuppressWarnings => "SuppressWarnings",
            AppProperty.Tags.Test => "Test",
            AppProperty.Tags.Source => "Source",
            AppProperty.Tags.Build => "Build",
            AppProperty.Tags.AlternateIds => "AlternateIds",
            AppProperty.Tags.ResourceFolders => "ResourceFolders",
            _ => "Id",
        };

        /// <summary>
        /// Gives the child element name used for each item of a collection property, such as
        /// "Dependency" under "Dependencies"; non-collection properties get null.
        /// </summary>
        public static string? GetPropertyCollectionItemName(AppProperty property) => property.Tag switch
        {
            AppProperty.Tags.Dependencies => "Dependency",
            AppProperty.Tags.Screenshots => "ScreenShot",
            AppProperty.Tags.IdRanges => "IdRange",
            AppProperty.Tags.SupportedLocales => "SupportedLocale",
            AppProperty.Tags.Features => "Feature",
            AppProperty.Tags.PreprocessorSymbols => "PreprocessorSymbol",
            AppProperty.Tags.KeyVaultUrls => "KeyVaultUrl",
            AppProperty.Tags.SuppressWarnings => "SuppressWarning",
            AppProperty.Tags.AlternateIds => "AlternateId",
            AppProperty.Tags.ResourceFolders => "ResourceFolder",
            _ => null,
        };

        /// <summary>
        /// Fields shared with top-level properties reuse GetPropertyXmlName, so renaming a
        /// top-level element also renames it inside dependencies; Id and any unlisted case resolve
        /// through the "Id" mapping.
        /// </summary>
        public static string? GetDependencyXmlName(DependencyAppProperty property) => property.Tag switch
        {
            DependencyAppProperty.Tags.Name => GetPropertyXmlName(AppProperty.Name),
            DependencyAppProperty.Tags.Publisher => GetPropertyXmlName(AppProperty.Publisher),
            DependencyAppProperty.Tags.Version => GetPropertyXmlName(AppProperty.Version),
            DependencyAppProperty.Tags.MinVersion => "MinVersion",
            DependencyAppProperty.Tags.CompatibilityId => GetPropertyXmlName(AppProperty.CompatibilityId),
            _ => GetPropertyXmlName(AppProperty.Id),
        };

        /// <summary>
        /// Only the Id case has the alternate name "AppId"; every other case returns null.
        /// </summary>
        public static string? GetDependencyAppIdName(DependencyAppProperty property) =>
            property.Tag == DependencyAppProperty.Tags.Id ? "AppId" : null;

        /// <summary>
        /// AllowDownloadingSource and IncludeSourceInSymbolFile are matched explicitly, and every
        /// other case, including AllowDebugging, takes the default.
        /// </summary>
        public static string GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty property) => property.Tag switch
        {
            ResourceExposurePolicyAppProperty.Tags.AllowDownloadingSource => "AllowDownloadingSource",
            ResourceExposurePolicyAppProperty.Tags.IncludeSourceInSymbolFile => "IncludeSourceInSymbolFile",
            _ => "AllowDebugging",
        };

        /// <summary>
        /// The To case names the upper bound; every other case is treated as the lower bound.
        /// </summary>
        public static string GetIdRangeBoundName(IdRangeAppProperty property) =>
            property.Tag == IdRangeAppProperty.Tags.To ? "MaxObjectId" : "MinObjectId";

        /// <summary>
        /// Name and Publisher reuse the top-level element names; every other case resolves through
        /// the "Id" mapping.
        /// </summary>
        public static string? GetInternalsVisibleToName(InternalsVisibleToAppProperty property) => property.Tag switch
        {
            InternalsVisibleToAppProperty.Tags.Name => GetPropertyXmlName(AppProperty.Name),
            InternalsVisibleToAppProperty.Tags.Publisher => GetPropertyXmlName(AppProperty.Publisher),
            _ => GetPropertyXmlName(AppProperty.Id),
        };

        public static string? GetInternalsVisibleToAppIdName(InternalsVisibleToAppProperty property) =>
            property.Tag == InternalsVisibleToAppProperty.Tags.Id ? "AppId" : null;

        /// <summary>
        /// Only RepositoryUrl and Commit have names here; other cases give null.
        /// </summary>
        public static string? GetSourceName(SourceAppProperty property) => property.Tag switch
        {
            SourceAppProperty.Tags.RepositoryUrl => "RepositoryUrl",
            SourceAppProperty.Tags.Commit => "Commit",
            _ => null,
        };

        /// <summary>
        /// Url, Timestamp and CompilerVersion are matched explicitly, and every other case maps to
        /// "By".
        /// </summary>
        public static string GetBuildName(BuildAppProperty property) => property.Tag switch
        {
            BuildAppProperty.Tags.Url => "Url",
            BuildAppProperty.Tags.Timestamp => "Timestamp",
            BuildAppProperty.Tags.CompilerVersion => "CompilerVersion",
            _ => "By",
        };
    }
}

namespace Support
{
    internal static partial class DirectoryParserCache
    {
        /// <summary>
        /// Every case of the AppProperty union is enumerated once by reflection when the class is
        /// first initialized and kept as an immutable array.
        /// </summary>
        internal static readonly ImmutableArray<AppProperty> AllProperties =
            ImmutableArray.CreateRange(Reflection.getAllUnionCases<AppProperty>());

        /// <summary>
        /// One shared tracer named "DirectoryAppPropsJsonParser" is created once during type
        /// initialization.
        /// </summary>
        internal static readonly ATrace Tracer = Tracers.atrace("DirectoryAppPropsJsonParser");
    }

    internal static class VariableNameCache
    {
        /// <summary>
        /// A single shared comparer instance, exposed through
        /// AppExpressionEvaluator.variableNameComparer.
        /// </summary>
        internal static readonly StringComparer VariableNameComparer = StringComparer.OrdinalIgnoreCase;
    }
}
