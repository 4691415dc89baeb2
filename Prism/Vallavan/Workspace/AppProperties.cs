/*
 * Overlays directory-level property values onto an environment map. Each property in the shared
 * cached list is taken from directoryAppProps only when env lacks it, so env's value always wins
 * and all of env's entries are kept.
 */
using System.Collections.Immutable;

namespace Vallavan.Workspace;

public static class AppProperties {
    internal static ImmutableArray<AppProperty> allAppProperties => Support.DirectoryParserCache.AllProperties;

    /// <summary>
    /// Example: env {A:1}, directoryAppProps {A:2, B:3} and a cached list [A, B, C] give {A:1,
    /// B:3}. C is in neither map, so it stays absent. A directory key that is not in the list is
    /// dropped.
    /// </summary>
    public static ImmutableDictionary<AppProperty, AppPropertyValue<System.Text.Json.JsonElement>> mergeDirectoryAppProps(ImmutableDictionary<AppProperty, AppPropertyValue<System.Text.Json.JsonElement>> env, ImmutableDictionary<AppProperty, AppPropertyValue<System.Text.Json.JsonElement>> directoryAppProps) {
        var result = env;
        foreach (var prop in allAppProperties)
        {
            if (env.ContainsKey(prop))
            {
                continue;
            }

            AppPropertyValue<System.Text.Json.JsonElement> value;
            Microsoft.FSharp.Core.FSharpOption<AppPropertyValue<System.Text.Json.JsonElement>> option;
            if (directoryAppProps.TryGetValue(prop, out value))
            {
                option = Microsoft.FSharp.Core.FSharpOption<AppPropertyValue<System.Text.Json.JsonElement>>.Some(value);
            }
            else
            {
                option = null;
            }
            if (option != null)
            {
                var v = option.Value;
                value = v;
                // SetItem returns a new dictionary, so env itself is never changed.
                result = result.SetItem(prop, value);
            }
            else
            {
                continue;
            }
        }
        return result;
    }
}
