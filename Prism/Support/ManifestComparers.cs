/*
 * Orders two ReadyToRunManifest values field by field: AppGuid first, then AppName, AppPublisher,
 * AppVersion and AppFileName. The first nonzero result is returned unchanged, and the file name
 * comparison is returned when all earlier fields tie. CompareManifests compares the Guid with F#'s
 * generic comparer, while CompareManifestsWith uses the caller's IComparer for it; both compare
 * the strings ordinally.
 */
namespace Support;

internal static class ManifestComparers {
    internal static int CompareManifests(Vallavan.Workspace.ReadyToRunManifest @this, Vallavan.Workspace.ReadyToRunManifest obj, Microsoft.FSharp.Core.Unit unitVar) {
        int a = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.AppGuid, obj.AppGuid);

        // Either sign ends the comparison here, so later fields are reached only when the Guids
        // are equal.
        if (a < 0) {
            return a;
        }

        if (a > 0) {
            return a;
        }

        int b;

        // Ordinal comparison uses UTF-16 code values, so case matters: "alpha" sorts after "Beta"
        // because 'a' (97) is greater than 'B' (66). A null name sorts before any non-null one.
        b = string.CompareOrdinal(@this.AppName, obj.AppName);

        if (b < 0) {
            return b;
        }

        if (b > 0) {
            return b;
        }

        int d = string.CompareOrdinal(@this.AppPublisher, obj.AppPublisher);

        if (d < 0) {
            return d;
        }

        if (d > 0) {
            return d;
        }

        int e = string.CompareOrdinal(@this.AppVersion, obj.AppVersion);

        if (e < 0) {
            return e;
        }

        if (e > 0) {
            return e;
        }

        return string.CompareOrdinal(@this.AppFileName, obj.AppFileName);
    }

    internal static int CompareManifestsWith(System.Collections.IComparer comp, Vallavan.Workspace.ReadyToRunManifest @this, Vallavan.Workspace.ReadyToRunManifest objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        // Only the Guid step honours comp; the string steps stay ordinal whatever comparer is
        // passed.
        int a = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.AppGuid, objTemp.AppGuid);

        if (a < 0) {
            return a;
        }

        if (a > 0) {
            return a;
        }

        int b = string.CompareOrdinal(@this.AppName, objTemp.AppName);

        if (b < 0) {
            return b;
        }

        if (b > 0) {
            return b;
        }

        int c = string.CompareOrdinal(@this.AppPublisher, objTemp.AppPublisher);

        if (c < 0) {
            return c;
        }

        if (c > 0) {
            return c;
        }

        int d = string.CompareOrdinal(@this.AppVersion, objTemp.AppVersion);

        if (d < 0) {
            return d;
        }

        if (d > 0) {
            return d;
        }

        return string.CompareOrdinal(@this.AppFileName, objTemp.AppFileName);
    }
}
