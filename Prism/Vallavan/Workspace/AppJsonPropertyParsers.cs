/*
 * Static helpers that read one app property each out of a property map whose values hold JSON
 * elements, and turn it into an F# option, set, list or plain string. Each helper calls TryFind
 * with its AppProperty key and treats a null result as F# None, meaning the key is missing. The
 * found value then goes to an AppJsonPropertyValueModule accessor (tryString, tryUri, tryBoolean,
 * tryElement or mapArray), and for structured values on to an AppJsonPartialParser function. The
 * env dictionary of expressions is passed unchanged to those accessors and parsers. The helpers
 * share no state, so they can be called in any order.
 */
namespace Vallavan.Workspace;

using System;
using System.Collections.Immutable;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Syntax;

/// <summary>
/// When a key is missing, optional results come back as null, which is how F# represents None, and
/// collection results come back empty rather than null.
/// </summary>
public static class AppJsonPropertyParsers
{
    /// <summary>
    /// The plural IdRanges key takes priority over the singular IdRange key. For example, with
    /// IdRanges holding two ranges a and b and IdRange holding c, the result is the set {a, b} and
    /// c is never read. Each array item is parsed with parseIdRange against env and added to an F#
    /// set, so items that parse to equal ranges collapse into one.
    /// </summary>
    public static FSharpSet<IdRange> parseIdRanges(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env)
    {
        var elemResult = props.TryFind(AppProperty.IdRanges);
        // A null option here means IdRanges is absent, so control falls through to the singular
        // key.
        if (elemResult != null)
        {
            var value = elemResult.Value;
            return new FSharpSet<IdRange>(AppJsonPropertyValueModule.mapArray(FuncConvert.FromFunc<JsonElement, IdRange>(v => AppJsonPartialParser.parseIdRange(env, v)), value));
        }

        // Only reached when IdRanges is missing; a usable IdRange value yields a one-element set.
        var idRangeResult = props.TryFind(AppProperty.IdRange);
        if (idRangeResult != null)
        {
            var value = idRangeResult.Value;
            // tryElement takes no env. When it returns None, parsed stays null and the coalesce
            // below turns it into an empty set.
            var parsed = AppJsonPropertyValueModule.tryElement(value) switch
            {
                { IsSome: true } elem => SetModule.Singleton(AppJsonPartialParser.parseIdRange(env, elem.Value)),
                _ => null
            };
            var result = parsed ?? SetModule.Empty<IdRange>();
            return result;
        }

        // Neither key is present, so the result is an empty set.
        return SetModule.Empty<IdRange>();
    }

    /// <summary>
    /// Returns Some with the string that tryString produced from the value and env. Returns None
    /// when the key is missing or tryString gives None. The inner switch wraps the same string in a
    /// new option.
    /// </summary>
    public static FSharpOption<string> parsePlatform(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.Platform)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryString(env, value) switch
            {
                { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Same absence rules as parsePlatform, applied to the Runtime key.
    /// </summary>
    public static FSharpOption<string> parseRuntime(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.Runtime)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryString(env, value) switch
            {
                { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Same shape as parsePlatform, applied to the Application key.
    /// </summary>
    public static FSharpOption<string> parseApplication(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.Application)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryString(env, value) switch
            {
                { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Works in two stages. First the Target value is read as a string option exactly as in
    /// parsePlatform. The property pattern { Value: var value } matches only a non-null option, so
    /// parseTargetString runs only on a present string, and its own option is returned unchanged. A
    /// missing key or a None from tryString gives None.
    /// </summary>
    public static FSharpOption<ModuleTarget> parseTarget(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        (props
         .TryFind(AppProperty.Target)?
         .Value switch
            {
                { } value => AppJsonPropertyValueModule.tryString(env, value) switch
                {
                    { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                    _ => null
                },
                _ => null
            })
            switch
        {
            { Value: var value } => AppJsonPartialParser.parseTargetString(value), _ => null
        };

    /// <summary>
    /// Same shape as parsePlatform, applied to the CompatibilityId key.
    /// </summary>
    public static FSharpOption<string> parseCompatibilityId(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.CompatibilityId)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryString(env, value) switch
            {
                { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Unlike the other string readers, this returns a plain string. The option is unwrapped, and
    /// null stands for both a missing key and a value that tryString rejects, so callers must check
    /// for null instead of testing IsSome.
    /// </summary>
    public static string parseBrief(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        (props
         .TryFind(AppProperty.Brief)?
         .Value switch
            {
                { } value => AppJsonPropertyValueModule.tryString(env, value) switch
                {
                    { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                    _ => null
                },
                _ => null
            })
            switch
        {
            { Value: var value } => value, _ => null
        };

    /// <summary>
    /// Same shape as parsePlatform, applied to the Description key.
    /// </summary>
    public static FSharpOption<string> parseDescription(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.Description)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryString(env, value) switch
            {
                { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// The URI readers use tryUri instead of tryString. Otherwise a missing key or a None from the
    /// accessor gives None, as in parsePlatform.
    /// </summary>
    public static FSharpOption<Uri> parsePrivacyStatement(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.PrivacyStatement)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryUri(env, value) switch
            {
                { IsSome: true } x => FSharpOption<Uri>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Same URI reading as parsePrivacyStatement, applied to the Eula key.
    /// </summary>
    public static FSharpOption<Uri> parseEula(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.Eula)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryUri(env, value) switch
            {
                { IsSome: true } x => FSharpOption<Uri>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Same URI reading as parsePrivacyStatement, applied to the Help key.
    /// </summary>
    public static FSharpOption<Uri> parseHelp(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.Help)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryUri(env, value) switch
            {
                { IsSome: true } x => FSharpOption<Uri>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Same URI reading as parsePrivacyStatement, applied to the Url key.
    /// </summary>
    public static FSharpOption<Uri> parseUrl(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.Url)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryUri(env, value) switch
            {
                { IsSome: true } x => FSharpOption<Uri>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Same URI reading as parsePrivacyStatement, applied to the HelpBaseUrl key.
    /// </summary>
    public static FSharpOption<Uri> parseHelpBaseUrl(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.HelpBaseUrl)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryUri(env, value) switch
            {
                { IsSome: true } x => FSharpOption<Uri>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Logo is read with tryString, not tryUri, so the result is a string option rather than a Uri
    /// option.
    /// </summary>
    public static FSharpOption<string> parseLogo(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.Logo)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryString(env, value) switch
            {
                { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Same URI reading as parsePrivacyStatement, applied to the ContextSensitiveHelpUrl key.
    /// </summary>
    public static FSharpOption<Uri> parseContextSensitiveHelpUrl(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.ContextSensitiveHelpUrl)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryUri(env, value) switch
            {
                { IsSome: true } x => FSharpOption<Uri>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// mapArray applies parseModuleDependency with env to each element. A missing key supplies an
    /// empty sequence, so the set constructor always gets a sequence and the result is an empty
    /// set, never None. Dependencies that parse to equal values appear once in the set.
    /// </summary>
    public static FSharpSet<ModuleDependency> parseDependencies(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        new(props.TryFind(AppProperty.Dependencies)?.Value switch
            {
                { } value => AppJsonPropertyValueModule.mapArray(FuncConvert.FromFunc<JsonElement, ModuleDependency>(elem => AppJsonPartialParser.parseModuleDependency(env, elem)), value),
                _ => SeqModule.Empty<ModuleDependency>()
            });

    /// <summary>
    /// Same as parseDependencies, but uses parseModuleVisible. The single-arm var switch only wraps
    /// the mapped sequence in a set.
    /// </summary>
    public static FSharpSet<ModuleVisibility> parseInternalsVisibleTo(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.InternalsVisibleTo)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.mapArray(FuncConvert.FromFunc<JsonElement, ModuleVisibility>(elem => AppJsonPartialParser.parseModuleVisible(env, elem)), value) switch
            {
                var e => new FSharpSet<ModuleVisibility>(e)
            },
            _ => SetModule.Empty<ModuleVisibility>()
        };

    /// <summary>
    /// Reads the value with tryBoolean and env. The result is None when the key is missing or
    /// tryBoolean gives None, so callers can tell an unset flag from an explicit false.
    /// </summary>
    public static FSharpOption<bool> parseShowMyCode(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.ShowMyCode)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryBoolean(env, value) switch
            {
                { IsSome: true } x => FSharpOption<bool>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Works in two stages. tryElement first extracts a JsonElement option without env. Only when
    /// that option is Some does parseResourceExposurePolicy run with env, and its plain result is
    /// wrapped in Some.
    /// </summary>
    public static FSharpOption<ResourceExposurePolicy> parseResourceExposurePolicy(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        (props.TryFind(AppProperty.ResourceExposurePolicy)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryElement(value) switch
            {
                { IsSome: true } x => FSharpOption<JsonElement>.Some(x.Value),
                _ => null
            },
            _ => null
        }) switch
        {
            { Value: var value } => FSharpOption<ResourceExposurePolicy>.Some(AppJsonPartialParser.parseResourceExposurePolicy(env, value)), _ => null
        };

    /// <summary>
    /// Handles the two value shapes separately. An Expression value is evaluated with
    /// ToEvaluatedString into a one-item list. An element value goes with env to
    /// AppJsonPartialParser.parseFeatures.
    /// </summary>
    public static FSharpList<string> parseFeatures(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env)
    {
        var propertyValue = props.TryFind(AppProperty.Features);
        // A missing key yields the empty list, not null.
        if (propertyValue == null)
        {
            return FSharpList<string>.Empty;
        }

        // Any value that is not an Expression is cast to Element. That cast throws
        // InvalidCastException for any other case of AppPropertyValue.
        return propertyValue.Value switch
        {
            AppPropertyValue<JsonElement>.Expression x => FSharpList<string>.Cons(x.Item.ToEvaluatedString(), FSharpList<string>.Empty),
            var x => AppJsonPartialParser.parseFeatures(env, ((AppPropertyValue<JsonElement>.Element)x).Item)
        };
    }

    /// <summary>
    /// Same shape as parseShowMyCode, applied to the PropagateDependencies key.
    /// </summary>
    public static FSharpOption<bool> parsePropagateDependencies(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.PropagateDependencies)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryBoolean(env, value) switch
            {
                { IsSome: true } x => FSharpOption<bool>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Follows the tryElement-then-parse pattern of parseResourceExposurePolicy, but returns a set
    /// instead of an option. When the key is missing or tryElement gives None, the result is an
    /// empty set. The trailing ?? also replaces a null returned by the partial parser with an empty
    /// set.
    /// </summary>
    public static FSharpSet<PreprocessorSymbol> parsePreprocessorSymbols(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        (props.TryFind(AppProperty.PreprocessorSymbols)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryElement(value) switch
            {
                { IsSome: true } x => FSharpOption<JsonElement>.Some(x.Value),
                _ => null
            },
            _ => null
        }) switch
        {
            { Value: var value } => AppJsonPartialParser.parsePreprocessorSymbols(env, value), _ => null
        } ?? SetModule.Empty<PreprocessorSymbol>();

    /// <summary>
    /// Same shape as parsePlatform, applied to the ApplicationInsightsKey key.
    /// </summary>
    public static FSharpOption<string> parseApplicationInsightsKey(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.ApplicationInsightsKey)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryString(env, value) switch
            {
                { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Each array item is first read raw with JsonElement.GetString and only then passed through
    /// evaluateString with env. The set is built after evaluation, so two entries that evaluate to
    /// the same text end up as one; for example, ["x", "x"] gives a one-item set. GetString throws
    /// InvalidOperationException for items that are neither JSON strings nor null. The set
    /// constructor enumerates the lazy SeqModule.Map at once.
    /// </summary>
    public static FSharpSet<string> parseKeyVaultUrls(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        new(SeqModule.Map(FuncConvert.FromFunc<string, string>(str => AppPropertyHelpers.evaluateString(env, str)), props
            .TryFind(AppProperty.KeyVaultUrls)?
            .Value switch
            {
                { } value => AppJsonPropertyValueModule.mapArray(FuncConvert.FromFunc<JsonElement, string>(element => element.GetString()), value),
                _ => SeqModule.Empty<string>()
            }));

    /// <summary>
    /// Same read-then-evaluate pipeline as parseKeyVaultUrls, applied to the SuppressWarnings key.
    /// </summary>
    public static FSharpSet<string> parseSuppressWarnings(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        new(SeqModule.Map(FuncConvert.FromFunc<string, string>(str => AppPropertyHelpers.evaluateString(env, str)), props
            .TryFind(AppProperty.SuppressWarnings)?
            .Value switch
            {
                { } value => AppJsonPropertyValueModule.mapArray(FuncConvert.FromFunc<JsonElement, string>(element => element.GetString()), value),
                _ => SeqModule.Empty<string>()
            }));

    /// <summary>
    /// Same shape as parsePlatform, applied to the ApplicationInsightsConnectionString key.
    /// </summary>
    public static FSharpOption<string> parseApplicationInsightsConnectionString(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.ApplicationInsightsConnectionString)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryString(env, value) switch
            {
                { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                _ => null
            },
            _ => null
        };

    /// <summary>
    /// Same read-then-evaluate pipeline as parseKeyVaultUrls, applied to the Screenshots key.
    /// </summary>
    public static FSharpSet<string> parseScreenshots(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        new(SeqModule.Map(FuncConvert.FromFunc<string, string>(str => AppPropertyHelpers.evaluateString(env, str)), props
            .TryFind(AppProperty.Screenshots)?
            .Value switch
            {
                { } value => AppJsonPropertyValueModule.mapArray(FuncConvert.FromFunc<JsonElement, string>(element => element.GetString()), value),
                _ => SeqModule.Empty<string>()
            }));

    /// <summary>
    /// Same read-then-evaluate pipeline as parseKeyVaultUrls; locales that evaluate to the same
    /// string are kept once.
    /// </summary>
    public static FSharpSet<string> parseSupportedLocales(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        new(SeqModule.Map(FuncConvert.FromFunc<string, string>(str => AppPropertyHelpers.evaluateString(env, str)), props
            .TryFind(AppProperty.SupportedLocales)?
            .Value switch
            {
                { } value => AppJsonPropertyValueModule.mapArray(FuncConvert.FromFunc<JsonElement, string>(element => element.GetString()), value),
                _ => SeqModule.Empty<string>()
            }));

    /// <summary>
    /// Same two stages as parseResourceExposurePolicy, ending in parseCommit with env wrapped in
    /// Some. A missing key or a None from tryElement gives None.
    /// </summary>
    public static FSharpOption<ModuleCommit> parseSource(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        (props.TryFind(AppProperty.Source)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryElement(value) switch
            {
                { IsSome: true } x => FSharpOption<JsonElement>.Some(x.Value),
                _ => null
            },
            _ => null
        }) switch
        {
            {
                Value: var value
            } => FSharpOption<ModuleCommit>.Some(AppJsonPartialParser.parseCommit(env, value)), _ => null
        };

    /// <summary>
    /// Same two stages as parseSource, ending in AppJsonPartialParser.parseBuild wrapped in Some.
    /// </summary>
    public static FSharpOption<ModuleBuild> parseBuild(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        (props.TryFind(AppProperty.Build)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryElement(value) switch
            {
                { IsSome: true } x => FSharpOption<JsonElement>.Some(x.Value),
                _ => null
            },
            _ => null
        }) switch
        {
            {
                Value: var value
            } => FSharpOption<ModuleBuild>.Some(AppJsonPartialParser.parseBuild(env, value)), _ => null
        };

    /// <summary>
    /// Same shape as parsePlatform, applied to the Test key, and returns a string option.
    /// </summary>
    public static FSharpOption<string> parseTest(AppPropertyMap<JsonElement> props, ImmutableDictionary<string, AppExpression> env) =>
        props.TryFind(AppProperty.Test)?.Value switch
        {
            { } value => AppJsonPropertyValueModule.tryString(env, value) switch
            {
                { IsSome: true } x => FSharpOption<string>.Some(x.Value),
                _ => null
            },
            _ => null
        };
}
