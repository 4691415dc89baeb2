/*
 * Turns the text of a NavxManifest.xml into a Module. Invoke parses the whole document
 * synchronously: it finds the root element and its App child, reads single values from App through
 * small local readers, and reads list properties from collections under the root. It then builds
 * the optional resource exposure policy, source and build records, and assembles the Module in the
 * constructor's field order. Only the finished Module is wrapped in an async, so an XML or format
 * error escapes Invoke itself rather than the returned async.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Syntax;

namespace Vallavan.Workspace;

public static partial class NavxManifestXmlParser
{
    // The body of parseAsync: NavxManifest.xml's App element and its lists into a module.
    internal sealed partial class ActivityBodyFunc
    {
        public override FSharpAsync<Module> Invoke(System.Diagnostics.Activity span)
        {
            // Every element name below is qualified with this namespace; an element in any other
            // namespace is not found.
            XNamespace ns = namespaceName;
            // XDocument.Parse throws XmlException on malformed text before any property is read.
            var package = XDocument.Parse(moduleXml).Root ?? throw new FormatException("NavxManifest.xml has no root element");
            var app = package.Element(ns + "App") ?? throw new FormatException("NavxManifest.xml has no App element");
            // Maps each AppProperty to its XML name, so the readers below need only the enum
            // value.
            string name(AppProperty p) => NavxManifestXmlPropertyNames.GetPropertyXmlName(p);
            XmlHelpers.Lookup<string> str(AppProperty p) => XmlHelpers.xstr(app, name(p));
            // Treats an empty value like a missing one: Brief="" becomes None here and then the
            // empty string in the Module, and Logo="" becomes None.
            FSharpOption<string> opt(AppProperty p) => XmlHelpers.optional(str(p)) is { } s && s.Value.Length > 0 ? s : null;
            // uri and flag run the raw value through the given parser and turn the lookup into an
            // option.
            FSharpOption<Uri> uri(AppProperty p, FSharpFunc<string, FSharpOption<Uri>> parse) => XmlHelpers.optional(XmlHelpers.xparse(str(p), parse));
            FSharpOption<bool> flag(AppProperty p, FSharpFunc<string, FSharpOption<bool>> parse) => XmlHelpers.optional(XmlHelpers.xparse(str(p), parse));
            // Lists live on the root element, not on App: items finds the list element by the
            // property's name and reads each child named by its collection item name, and a
            // missing list gives an empty sequence.
            System.Collections.Generic.IEnumerable<T> items<T>(AppProperty p, FSharpFunc<XElement, T> read) =>
                package.Element(ns + name(p))?.Elements(ns + NavxManifestXmlPropertyNames.GetPropertyCollectionItemName(p)).Select(read.Invoke) ?? [];
            // Sets sort and drop duplicates, so a repeated dependency or id range counts once;
            // Features below goes through ListModule instead and keeps order and repeats.
            FSharpSet<T> set<T>(AppProperty p, FSharpFunc<XElement, T> read) => SetModule.OfSeq(items(p, read));
            // A missing policy element gives None; a present one reads its three booleans from
            // attributes, each None when its attribute is absent.
            var policy = package.Element(ns + name(AppProperty.ResourceExposurePolicy)) is { } rep
                ? FSharpOption<ResourceExposurePolicy>.Some(new ResourceExposurePolicy(
                    XmlHelpers.optional(XmlHelpers.xparse(XmlHelpers.xattr(rep, NavxManifestXmlPropertyNames.GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty.AllowDebugging)), BoolStringParserA.Instance)),
                    XmlHelpers.optional(XmlHelpers.xparse(XmlHelpers.xattr(rep, NavxManifestXmlPropertyNames.GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty.AllowDownloadingSource)), BoolStringParserA.Instance)),
                    XmlHelpers.optional(XmlHelpers.xparse(XmlHelpers.xattr(rep, NavxManifestXmlPropertyNames.GetResourceExposurePolicyName(ResourceExposurePolicyAppProperty.IncludeSourceInSymbolFile)), BoolStringParserA.Instance))))
                : null;
            // Source, like Build below, is a child of the root rather than of App; when it is
            // absent the field is None.
            var source = package.Element(ns + name(AppProperty.Source)) is { } src ? FSharpOption<ModuleCommit>.Some(NavxManifestXmlElementParsers.parseCommit(src)) : null;
            // Build attributes are read by literal names, and only Url is parsed; the other three
            // stay as text.
            var build = package.Element(ns + name(AppProperty.Build)) is { } b
                ? FSharpOption<ModuleBuild>.Some(new ModuleBuild(XmlHelpers.optional(XmlHelpers.xattr(b, "By")), XmlHelpers.optional(XmlHelpers.xparse(XmlHelpers.xattr(b, "Url"), UriStringParserF.Instance)),
                    XmlHelpers.optional(XmlHelpers.xattr(b, "Timestamp")), XmlHelpers.optional(XmlHelpers.xattr(b, "CompilerVersion"))))
                : null;
            // Arguments follow Module's field order. Id, Name, Publisher and Version go through
            // XmlHelpers.get, which no other property does; Target text is handed to the app.json
            // target parser; HelpBaseUrl is read by a literal name rather than an AppProperty; the
            // first and the last two fields are null.
            var module = new Module(null, XmlHelpers.get(XmlHelpers.xparse(str(AppProperty.Id), GuidStringParser.Instance)), XmlHelpers.get(str(AppProperty.Name)),
                XmlHelpers.get(str(AppProperty.Publisher)), opt(AppProperty.Brief)?.Value ?? "", opt(AppProperty.Description), XmlHelpers.get(str(AppProperty.Version)),
                uri(AppProperty.Eula, UriStringParserA.Instance), uri(AppProperty.PrivacyStatement, UriStringParserB.Instance), uri(AppProperty.Help, UriStringParserC.Instance),
                uri(AppProperty.Url, UriStringParserD.Instance), opt(AppProperty.Logo), set(AppProperty.Dependencies, ModuleDependencyFromElement.Instance),
                set(AppProperty.Screenshots, PathFromElement.Instance), opt(AppProperty.Platform), set(AppProperty.IdRanges, IdRangeFromElement.Instance),
                flag(AppProperty.ShowMyCode, BoolStringParserA.Instance), policy, opt(AppProperty.Target) is { } t ? AppJsonPartialParser.parseTargetString(t.Value) : null,
                uri(AppProperty.ContextSensitiveHelpUrl, UriStringParserE.Instance), XmlHelpers.optional(XmlHelpers.xparse(XmlHelpers.xstr(app, "HelpBaseUrl"), UriStringParserF.Instance)),
                set(AppProperty.SupportedLocales, LocalFromElement.Instance), opt(AppProperty.Runtime), ListModule.OfSeq(items(AppProperty.Features, NameFromElementA.Instance)),
                set(AppProperty.InternalsVisibleTo, ModuleVisibilityFromElement.Instance), opt(AppProperty.CompatibilityId), opt(AppProperty.Application),
                flag(AppProperty.PropagateDependencies, BoolStringParserB.Instance), set(AppProperty.PreprocessorSymbols, PreprocessorSymbolFromElement.Instance),
                opt(AppProperty.ApplicationInsightsKey), opt(AppProperty.ApplicationInsightsConnectionString), set(AppProperty.KeyVaultUrls, NameFromElementB.Instance),
                set(AppProperty.SuppressWarnings, NameFromElementB.Instance), opt(AppProperty.Test), source, build, null, null);
            // MakeAsync wraps the module that is already built, so awaiting the result does no
            // further parsing.
            return AsyncPrimitives.MakeAsync(new ModuleResultFunc(module));
        }
    }
}
