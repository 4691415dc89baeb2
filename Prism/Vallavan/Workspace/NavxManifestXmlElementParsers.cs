/*
 * Turns single manifest XML elements into workspace records: an object-ID range, an
 * internals-visible-to entry, a dependency and a source commit. Each parser looks up attributes
 * through XmlHelpers, taking attribute names either from a union case's Tag or from
 * NavxManifestXmlPropertyNames. Text is converted to int, Guid or Uri by small FSharpFunc
 * wrappers, each forwarding to one XmlHelpers.tryParse function. Values are unwrapped with
 * XmlHelpers.get where the record field is plain, and kept through XmlHelpers.optional where it is
 * an option or may be null. The parsers keep no state of their own.
 */
namespace Vallavan.Workspace;

using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Syntax;
using static Microsoft.FSharp.Core.Operators;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Quotations;

[Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static class NavxManifestXmlElementParsers {
    /// <summary>
    /// Builds an IdRange from two integer attributes of xo: the first is read for
    /// IdRangeAppProperty.From and the second for IdRangeAppProperty.To, passed in that order as
    /// the constructor's two arguments.
    /// </summary>
    public static IdRange parseIdRange(System.Xml.Linq.XElement xo) {
        string property;

        IdRangeAppProperty rangeProperty = IdRangeAppProperty.From;

        string fromName;

        // The attribute name follows the case's Tag: Tag 1 selects MaxObjectId and every other tag
        // selects MinObjectId, so From and To must differ on this test for the two reads to hit
        // different attributes.
        if (rangeProperty.Tag == 1) {
            fromName = "MaxObjectId";
        }
        else {
            fromName = "MinObjectId";
        }

        property = fromName;

        // The text goes through IntStringParserA, that is XmlHelpers.tryParseInt, and get unwraps
        // the lookup; for example, an attribute value "50000" gives item1 = 50000.
        int item1 = XmlHelpers.@get<int>(XmlHelpers.xparse<int>(XmlHelpers.xattr(xo, property), NavxManifestXmlElementParsers.IntStringParserA.Instance));

        // The same name selection runs again for To; it is written out twice, so a change to the
        // Tag-to-name rule has to be made in both places.
        rangeProperty = IdRangeAppProperty.To;

        string toName;

        if (rangeProperty.Tag == 1) {
            toName = "MaxObjectId";
        }
        else {
            toName = "MinObjectId";
        }

        property = toName;

        // The second value uses IntStringParserB, which parses exactly as IntStringParserA does.
        return new IdRange(item1, XmlHelpers.@get<int>(XmlHelpers.xparse<int>(XmlHelpers.xattr(xo, property), NavxManifestXmlElementParsers.IntStringParserB.Instance)));
    }

    /// <summary>
    /// Builds a ModuleVisibility from an app id Guid plus name and publisher strings, all three
    /// unwrapped with get.
    /// </summary>
    public static ModuleVisibility parseModuleVisible(System.Xml.Linq.XElement xo) {
        string property;

        InternalsVisibleToAppProperty idProperty = InternalsVisibleToAppProperty.Id;

        string of;

        // Only Tag 0 maps to the attribute name AppId; any other tag leaves the name null before
        // it reaches xattr.
        if (idProperty.Tag == 0) {
            of = "AppId";
        }
        else {
            of = null;
        }

        property = of;

        XmlHelpers.Lookup<System.Guid> appIdLookup = XmlHelpers.xparse<System.Guid>(XmlHelpers.xattr(xo, property), NavxManifestXmlElementParsers.GuidStringParserA.Instance);

        // A second attribute name for the same Id property comes from
        // NavxManifestXmlPropertyNames, and XmlHelpers.either combines the two Guid lookups into
        // the single appId.
        property = NavxManifestXmlPropertyNames.GetInternalsVisibleToName(InternalsVisibleToAppProperty.Id);

        System.Guid appId = XmlHelpers.either<System.Guid>(appIdLookup, XmlHelpers.xparse<System.Guid>(XmlHelpers.xattr(xo, property), NavxManifestXmlElementParsers.GuidStringParserB.Instance));

        // The variable property is overwritten for each attribute, so each lookup is made right
        // after its name is set.
        property = NavxManifestXmlPropertyNames.GetInternalsVisibleToName(InternalsVisibleToAppProperty.Name);

        XmlHelpers.Lookup<string> nameLookup = XmlHelpers.xstr(xo, property);

        property = NavxManifestXmlPropertyNames.GetInternalsVisibleToName(InternalsVisibleToAppProperty.Publisher);

        // Constructor arguments are id, name and publisher, in that order.
        return new ModuleVisibility(appId, XmlHelpers.@get<string>(nameLookup), XmlHelpers.@get<string>(XmlHelpers.xstr(xo, property)));
    }

    /// <summary>
    /// Builds a ModuleDependency from id, name and publisher, which are unwrapped with get, and
    /// from version, minimum version and compatibility id, which are read as optional strings.
    /// </summary>
    public static ModuleDependency parseModuleDependency(System.Xml.Linq.XElement xo) {
        string property;

        DependencyAppProperty idProperty = DependencyAppProperty.Id;

        string of;

        // As in parseModuleVisible, Tag 0 gives AppId and any other tag gives a null name.
        if (idProperty.Tag == 0) {
            of = "AppId";
        }
        else {
            of = null;
        }

        property = of;

        XmlHelpers.Lookup<System.Guid> appIdLookup = XmlHelpers.xparse<System.Guid>(XmlHelpers.xattr(xo, property), NavxManifestXmlElementParsers.GuidStringParserC.Instance);

        // The Guid read from the AppId name and the one read from the NavxManifestXmlPropertyNames
        // name are combined with either; the two reads use the separate wrapper instances
        // GuidStringParserC and GuidStringParserD.
        property = NavxManifestXmlPropertyNames.GetDependencyXmlName(DependencyAppProperty.Id);

        System.Guid item1 = XmlHelpers.either<System.Guid>(appIdLookup, XmlHelpers.xparse<System.Guid>(XmlHelpers.xattr(xo, property), NavxManifestXmlElementParsers.GuidStringParserD.Instance));

        property = NavxManifestXmlPropertyNames.GetDependencyXmlName(DependencyAppProperty.Name);

        XmlHelpers.Lookup<string> nameLookup = XmlHelpers.xstr(xo, property);

        property = NavxManifestXmlPropertyNames.GetDependencyXmlName(DependencyAppProperty.Publisher);

        string item2 = XmlHelpers.@get<string>(nameLookup);

        string item3 = XmlHelpers.@get<string>(XmlHelpers.xstr(xo, property));

        // XmlHelpers.optional yields an F# option, whose None case is null at run time, so this
        // check turns an absent Version into a null string rather than an option.
        FSharpOption<string> optionalValue = XmlHelpers.optional<string>(XmlHelpers.xstr(xo, NavxManifestXmlPropertyNames.GetDependencyXmlName(DependencyAppProperty.Version)));

        string item4;

        if (optionalValue != null) {
            item4 = optionalValue.Value;
        }
        else {
            item4 = null;
        }

        // optionalValue is reused for MinVersion and then CompatibilityId, each read the same way.
        optionalValue = XmlHelpers.optional<string>(XmlHelpers.xstr(xo, NavxManifestXmlPropertyNames.GetDependencyXmlName(DependencyAppProperty.MinVersion)));

        string item5;

        if (optionalValue != null) {
            item5 = optionalValue.Value;
        }
        else {
            item5 = null;
        }

        optionalValue = XmlHelpers.optional<string>(XmlHelpers.xstr(xo, NavxManifestXmlPropertyNames.GetDependencyXmlName(DependencyAppProperty.CompatibilityId)));

        string item6;

        if (optionalValue != null) {
            item6 = optionalValue.Value;
        }
        else {
            item6 = null;
        }

        // Arguments in order are id, name, publisher, version, minimum version and compatibility
        // id; this parser always passes null as the seventh.
        return new ModuleDependency(item1, item2, item3, item4, item5, item6, null);
    }

    /// <summary>
    /// Builds a ModuleCommit that holds an optional repository Uri and an optional commit string.
    /// </summary>
    public static ModuleCommit parseCommit(System.Xml.Linq.XElement xo) {
        string property;

        SourceAppProperty sourceProperty = SourceAppProperty.RepositoryUrl;

        string of;

        // The attribute name is chosen by Tag: 1 gives Commit, 2 gives null, and any other tag,
        // including 0, gives RepositoryUrl.
        switch (sourceProperty.Tag) {
            case 1:
                of = "Commit";
                break;
            case 2:
                of = null;
                break;
            default:
                of = "RepositoryUrl";
                break;
        }

        property = of;

        // The URL text is parsed with UriStringParserH, that is XmlHelpers.tryParseUri, and kept
        // as an FSharpOption through optional instead of being unwrapped with get.
        FSharpOption<System.Uri> item1 = XmlHelpers.optional<System.Uri>(XmlHelpers.xparse<System.Uri>(XmlHelpers.xattr(xo, property), NavxManifestXmlElementParsers.UriStringParserH.Instance));

        sourceProperty = SourceAppProperty.Commit;

        // The same three-way mapping is repeated for the Commit case.
        switch (sourceProperty.Tag) {
            case 1:
                of = "Commit";
                break;
            case 2:
                of = null;
                break;
            default:
                of = "RepositoryUrl";
                break;
        }

        property = of;

        // The commit text is taken as a plain string, with no parsing step, and is also kept as an
        // option.
        return new ModuleCommit(item1, XmlHelpers.optional<string>(XmlHelpers.xstr(xo, property)));
    }

    /// <summary>
    /// Each wrapper from here down is a stateless FSharpFunc from attribute text to an F# option
    /// with one shared Instance, so xparse can take the parser as a function value without an
    /// allocation per call. The letter suffixes only keep the classes apart; wrappers with the same
    /// result type parse identically.
    /// </summary>
    [System.Serializable]
    internal sealed class IntStringParserA : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<int>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntStringParserA() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<int> Invoke(string s) {
            return XmlHelpers.tryParseInt(s);
        }

        internal static readonly NavxManifestXmlElementParsers.IntStringParserA Instance = new NavxManifestXmlElementParsers.IntStringParserA();
    }

    [System.Serializable]
    internal sealed class IntStringParserB : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<int>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntStringParserB() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<int> Invoke(string s) {
            return XmlHelpers.tryParseInt(s);
        }

        internal static readonly NavxManifestXmlElementParsers.IntStringParserB Instance = new NavxManifestXmlElementParsers.IntStringParserB();
    }

    /// <summary>
    /// GuidStringParserA and GuidStringParserB serve the two Id lookups in parseModuleVisible;
    /// GuidStringParserC and GuidStringParserD do the same for parseModuleDependency.
    /// </summary>
    [System.Serializable]
    internal sealed class GuidStringParserA : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Guid>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GuidStringParserA() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Guid> Invoke(string s) {
            return XmlHelpers.tryParseGuid(s);
        }

        internal static readonly NavxManifestXmlElementParsers.GuidStringParserA Instance = new NavxManifestXmlElementParsers.GuidStringParserA();
    }

    [System.Serializable]
    internal sealed class GuidStringParserB : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Guid>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GuidStringParserB() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Guid> Invoke(string s) {
            return XmlHelpers.tryParseGuid(s);
        }

        internal static readonly NavxManifestXmlElementParsers.GuidStringParserB Instance = new NavxManifestXmlElementParsers.GuidStringParserB();
    }

    [System.Serializable]
    internal sealed class GuidStringParserC : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Guid>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GuidStringParserC() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Guid> Invoke(string s) {
            return XmlHelpers.tryParseGuid(s);
        }

        internal static readonly NavxManifestXmlElementParsers.GuidStringParserC Instance = new NavxManifestXmlElementParsers.GuidStringParserC();
    }

    [System.Serializable]
    internal sealed class GuidStringParserD : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Guid>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GuidStringParserD() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Guid> Invoke(string s) {
            return XmlHelpers.tryParseGuid(s);
        }

        internal static readonly NavxManifestXmlElementParsers.GuidStringParserD Instance = new NavxManifestXmlElementParsers.GuidStringParserD();
    }

    /// <summary>
    /// The Bool wrappers forward to XmlHelpers.tryParseBool and the Uri wrappers to
    /// XmlHelpers.tryParseUri, following the same pattern as the Int and Guid wrappers above.
    /// </summary>
    [System.Serializable]
    internal sealed class BoolStringParserC : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<bool>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoolStringParserC() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<bool> Invoke(string s) {
            return XmlHelpers.tryParseBool(s);
        }

        internal static readonly NavxManifestXmlElementParsers.BoolStringParserC Instance = new NavxManifestXmlElementParsers.BoolStringParserC();
    }

    [System.Serializable]
    internal sealed class BoolStringParserD : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<bool>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoolStringParserD() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<bool> Invoke(string s) {
            return XmlHelpers.tryParseBool(s);
        }

        internal static readonly NavxManifestXmlElementParsers.BoolStringParserD Instance = new NavxManifestXmlElementParsers.BoolStringParserD();
    }

    [System.Serializable]
    internal sealed class BoolStringParserE : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<bool>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoolStringParserE() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<bool> Invoke(string s) {
            return XmlHelpers.tryParseBool(s);
        }

        internal static readonly NavxManifestXmlElementParsers.BoolStringParserE Instance = new NavxManifestXmlElementParsers.BoolStringParserE();
    }

    [System.Serializable]
    internal sealed class UriStringParserG : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Uri>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UriStringParserG() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Uri> Invoke(string s) {
            return XmlHelpers.tryParseUri(s);
        }

        internal static readonly NavxManifestXmlElementParsers.UriStringParserG Instance = new NavxManifestXmlElementParsers.UriStringParserG();
    }

    /// <summary>
    /// UriStringParserH is the instance parseCommit uses for the repository URL.
    /// </summary>
    [System.Serializable]
    internal sealed class UriStringParserH : FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<System.Uri>> {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UriStringParserH() {
        }

        public override Microsoft.FSharp.Core.FSharpOption<System.Uri> Invoke(string s) {
            return XmlHelpers.tryParseUri(s);
        }

        internal static readonly NavxManifestXmlElementParsers.UriStringParserH Instance = new NavxManifestXmlElementParsers.UriStringParserH();
    }
}
