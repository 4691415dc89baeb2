/*
 * Provides two small handles that start System.Diagnostics activities at a chosen severity. ATrace
 * names each activity from a stored context name plus the calling member, while Trace<T> uses a
 * pretty-printed name of T. Every level method asks TelemetryEnv.IsEnabled for its level, then
 * checks whether the shared PrismActivitySources source has listeners, and returns null if either
 * fails, so callers must handle a null Activity.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Vallavan.Basis;

[Struct]
public readonly struct ATrace : IEquatable<ATrace>, IStructuralEquatable
{
    /// <summary>
    /// Source used to start the activity; the listener check in each level method looks at
    /// PrismActivitySources.activitySource instead, so the two can differ.
    /// </summary>
    internal readonly ActivitySource activitySource;

    internal readonly string contextName;

    public ATrace(ActivitySource activitySource, string contextName)
    {
        this.activitySource = activitySource;
        this.contextName = contextName;
    }

    public Activity? Error([CallerMemberName] string name = "_")
    {
        // Builds the name as context, a dot and the caller: context "Parser" called from member
        // Run gives "Parser.Run"; "_" appears when no caller name is supplied.
        var contextName = this.contextName + "." + name;
        // The && skips HasListeners when the level is disabled; StartActivity can itself still
        // return null when its own source has no listener.
        return TelemetryEnv.IsEnabled(TelemetryLevel.Error) && PrismActivitySources.activitySource.HasListeners() ?
            this.activitySource.StartActivity(contextName) : null;
    }

    public Activity? Warn([CallerMemberName] string name = "_")
    {
        var contextName = this.contextName + "." + name;
        return TelemetryEnv.IsEnabled(TelemetryLevel.Warning) && PrismActivitySources.activitySource.HasListeners() ?
            this.activitySource.StartActivity(contextName) : null;
    }

    public Activity? Info([CallerMemberName] string name = "_")
    {
        var contextName = this.contextName + "." + name;
        return TelemetryEnv.IsEnabled(TelemetryLevel.Information) && PrismActivitySources.activitySource.HasListeners() ?
            this.activitySource.StartActivity(contextName) : null;
    }

    public Activity? Debug([CallerMemberName] string name = "_")
    {
        var contextName = this.contextName + "." + name;
        return TelemetryEnv.IsEnabled(TelemetryLevel.Debug) && PrismActivitySources.activitySource.HasListeners() ?
            this.activitySource.StartActivity(contextName) : null;
    }

    public Activity? Verbose([CallerMemberName] string name = "_")
    {
        var contextName = this.contextName + "." + name;
        return TelemetryEnv.IsEnabled(TelemetryLevel.Verbose) && PrismActivitySources.activitySource.HasListeners() ?
            this.activitySource.StartActivity(contextName) : null;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        int nameHash = contextName == null ? 0 : contextName.GetHashCode();
        // Each field is mixed in as the constant plus (fieldHash + (hash << 6) + (hash >> 2));
        // with hash starting at 0 the first step is just the constant plus nameHash, and a null
        // contextName counts as 0.
        hash = -1640531527 + (nameHash + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ActivitySource>(comp, activitySource) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ATrace obj, IEqualityComparer comp)
    {
        // Sources are compared with the supplied comparer and names ordinally, with two null names
        // counting as equal.
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ActivitySource>(comp, activitySource, obj.activitySource)
            && string.Equals(contextName, obj.contextName);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        if (obj is ATrace other)
        {
            return Equals(other, comp);
        }
        return false;
    }

    public bool Equals(ATrace obj)
    {
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ActivitySource>(activitySource, obj.activitySource)
            && string.Equals(contextName, obj.contextName);
    }

    public override bool Equals(object obj)
    {
        if (obj is ATrace other)
        {
            return Equals(other);
        }
        return false;
    }
}

[Struct]
public readonly struct Trace<T> : IEquatable<Trace<T>>, IStructuralEquatable
{
    /// <summary>
    /// Holds nothing but the source; activity names come from the static typeName, so handles over
    /// the same source compare equal.
    /// </summary>
    internal readonly ActivitySource activitySource;

    public Trace(ActivitySource activitySource)
    {
        this.activitySource = activitySource;
    }

    public Activity? Error([CallerMemberName] string name = "_")
    {
        // The name is concatenated only after both checks pass, e.g. typeName "Lexer" and caller
        // Next give "Lexer.Next".
        return TelemetryEnv.IsEnabled(TelemetryLevel.Error) && PrismActivitySources.activitySource.HasListeners() ?
                    this.activitySource.StartActivity(typeName + "." + name) : null;
    }

    public Activity? Warn([CallerMemberName] string name = "_")
    {
        return TelemetryEnv.IsEnabled(TelemetryLevel.Warning) && PrismActivitySources.activitySource.HasListeners() ?
                    this.activitySource.StartActivity(typeName + "." + name) : null;
    }

    public Activity? Info([CallerMemberName] string name = "_")
    {
        return TelemetryEnv.IsEnabled(TelemetryLevel.Information) && PrismActivitySources.activitySource.HasListeners() ?
                    this.activitySource.StartActivity(typeName + "." + name) : null;
    }

    public Activity? Debug([CallerMemberName] string name = "_")
    {
        return TelemetryEnv.IsEnabled(TelemetryLevel.Debug) && PrismActivitySources.activitySource.HasListeners() ?
                    this.activitySource.StartActivity(typeName + "." + name) : null;
    }

    public Activity? Verbose([CallerMemberName] string name = "_")
    {
        return TelemetryEnv.IsEnabled(TelemetryLevel.Verbose) && PrismActivitySources.activitySource.HasListeners() ?
                    this.activitySource.StartActivity(typeName + "." + name) : null;
    }

    /// <summary>
    /// Creates a throwaway handle over the shared source and logs at Information; name is forwarded
    /// explicitly, otherwise Info's caller attribute would record StartInfo.
    /// </summary>
    public static Activity? StartInfo([CallerMemberName] string name = "_")
    {
        Trace<T> t = new(PrismActivitySources.activitySource);
        return t.Info(name);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        // With hash starting at 0 the shift terms vanish, so the result is the constant plus the
        // source's hash.
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ActivitySource>(comp, activitySource) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(Trace<T> obj, IEqualityComparer comp)
    {
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ActivitySource>(comp, activitySource, obj.activitySource);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // The pattern matches the same closed type alone, so a boxed Trace<string> never equals a
        // Trace<int> even over the same source.
        if (obj is Trace<T> other)
        {
            return Equals(other, comp);
        }
        return false;
    }

    public bool Equals(Trace<T> obj)
    {
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ActivitySource>(activitySource, obj.activitySource);
    }

    public override bool Equals(object obj)
    {
        if (obj is Trace<T> other)
        {
            return Equals(other);
        }
        return false;
    }

    /// <summary>
    /// Initialized once for each closed type Trace&lt;T&gt;, so every level method reuses the same
    /// string.
    /// </summary>
    internal static readonly string typeName = TypeNameHelper.prettyPrintType(typeof(T));
}
