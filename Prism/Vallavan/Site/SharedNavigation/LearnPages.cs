/*
 * Defines the learn section's navigation targets as static objects, one nested static class per
 * page. Each page class exposes a Link built from a page id, a display title and a one-line
 * description. Pages with named sections also nest an Anchors class, whose entries are built from
 * the page id, a section id and a display title. Callers reach a target by its qualified name,
 * such as LearnPages.Glossary.Anchors.CodeGraph, so the nesting itself is the lookup path. Every
 * field is static readonly, so each reference is set once when its declaring type initializes and
 * can't be reassigned afterwards.
 */
using System;
using CommunityToolkit.Diagnostics;

namespace Vallavan.Site.SharedNavigation {
    /// <summary>
    /// A container with no fields of its own. Every page class and every Anchors class inside it is
    /// a separate static type, so each one runs its own field initializers, at or before first
    /// access to one of its fields, and independently of the others.
    /// </summary>
    public static class LearnPages {
        /// <summary>
        /// The first PageLink argument matches the nested class name here and in every page class
        /// below. Keep the two in step when adding or renaming a page, because the anchor entries
        /// repeat that id as a string literal instead of reading it from Link.
        /// </summary>
        public static class GettingStarted {
            public static readonly PageLink Link = new PageLink("GettingStarted", "Getting started", "Getting started with Prism for AL.");
            /// <summary>
            /// Each entry passes the page id again as its first argument. Renaming this page's id
            /// therefore means editing these five literals as well as the one in Link.
            /// </summary>
            public static class Anchors {
                /// <summary>
                /// Worked example of the three arguments: page id GettingStarted, section id
                /// DownloadAndInstall, and the display title Download and install. The id strings
                /// are written without spaces, while the title is free text.
                /// </summary>
                public static readonly AnchorLink DownloadAndInstall = new AnchorLink("GettingStarted", "DownloadAndInstall", "Download and install");
                public static readonly AnchorLink GetTrialLicense = new AnchorLink("GettingStarted", "GetTrialLicense", "Get trial license");
                public static readonly AnchorLink InstallTrialLicense = new AnchorLink("GettingStarted", "InstallTrialLicense", "Install trial license");
                public static readonly AnchorLink OpenYourFirstWorkspace = new AnchorLink("GettingStarted", "OpenYourFirstWorkspace", "Open your first workspace");
                public static readonly AnchorLink NextSteps = new AnchorLink("GettingStarted", "NextSteps", "Next steps");
            }
        }
        /// <summary>
        /// Has a single section anchor. The page id Videos and the page title happen to be the same
        /// string, but they are still passed as separate arguments, so either can change without
        /// affecting the other.
        /// </summary>
        public static class Videos {
            public static readonly PageLink Link = new PageLink("Videos", "Videos", "Prism for AL videos.");
            public static class Anchors {
                public static readonly AnchorLink CodeGraphIntroduction = new AnchorLink("Videos", "CodeGraphIntroduction", "Code Graph - Introduction/Explainer");
            }
        }
        /// <summary>
        /// Declares nine section anchors. The last three cover search variants: plain substring,
        /// substring with wildcards, and name and number.
        /// </summary>
        public static class UsingPrismForAL {
            public static readonly PageLink Link = new PageLink("UsingPrismForAL", "Using Prism for AL", "Tips and tricks for using Prism for AL.");
            public static class Anchors {
                public static readonly AnchorLink CursorTooltipsContextMenus = new AnchorLink("UsingPrismForAL", "CursorTooltipsContextMenus", "Cursor, tooltips and context menus");
                public static readonly AnchorLink AdjustingWindowDividers = new AnchorLink("UsingPrismForAL", "AdjustingWindowDividers", "Adjusting window dividers");
                public static readonly AnchorLink FilterSearchSyntax = new AnchorLink("UsingPrismForAL", "FilterSearchSyntax", "Filter/search syntax");
                public static readonly AnchorLink Shortcuts = new AnchorLink("UsingPrismForAL", "Shortcuts", "Shortcuts");
                /// <summary>
                /// The section id CopyToClipboard is also declared under UsagesWindow. Only the
                /// differing page id argument, UsingPrismForAL versus UsagesWindow, distinguishes
                /// the two targets.
                /// </summary>
                public static readonly AnchorLink CopyToClipboard = new AnchorLink("UsingPrismForAL", "CopyToClipboard", "Copy to clipboard");
                public static readonly AnchorLink Expanders = new AnchorLink("UsingPrismForAL", "Expanders", "Expanders");
                public static readonly AnchorLink SubstringSearch = new AnchorLink("UsingPrismForAL", "SubstringSearch", "Substring search");
                public static readonly AnchorLink SubstringWithWildcardSearch = new AnchorLink("UsingPrismForAL", "SubstringWithWildcardSearch", "Substring search with wildcards");
                public static readonly AnchorLink NameNumberSearch = new AnchorLink("UsingPrismForAL", "NameNumberSearch", "Name and number search");
            }
        }
        /// <summary>
        /// Declares Link only and has no Anchors class. A reference such as
        /// LearnPages.ReferenceManual.Anchors therefore fails at compile time rather than at run
        /// time, and adding sections later means adding a nested Anchors class here.
        /// </summary>
        public static class ReferenceManual {
            public static readonly PageLink Link = new PageLink("ReferenceManual", "Reference manual", "Prism for AL Reference Manual.");
        }
        /// <summary>
        /// Declares seventeen term anchors, listed in alphabetical order of their display titles
        /// from App to Workspace. Keeping that order is a convention that makes new terms easy to
        /// place. Field order only sets the textual order in which this type's initializers run.
        /// </summary>
        public static class Glossary {
            public static readonly PageLink Link = new PageLink("Glossary", "Glossary", "Definitions of Prism for AL terms and concepts.");
            public static class Anchors {
                public static readonly AnchorLink App = new AnchorLink("Glossary", "App", "App");
                public static readonly AnchorLink CodeGraph = new AnchorLink("Glossary", "CodeGraph", "Code graph");
                public static readonly AnchorLink CompilationUnit = new AnchorLink("Glossary", "CompilationUnit", "Compilation unit");
                public static readonly AnchorLink Flow = new AnchorLink("Glossary", "Flow", "Flow");
                public static readonly AnchorLink FullGraph = new AnchorLink("Glossary", "FullGraph", "Full graph");
                public static readonly AnchorLink Module = new AnchorLink("Glossary", "Module", "Module");
                /// <summary>
                /// ModuleDependencies and ModuleDependencyGraph sit next to each other but are
                /// separate section ids, so a link to one never lands on the other.
                /// </summary>
                public static readonly AnchorLink ModuleDependencies = new AnchorLink("Glossary", "ModuleDependencies", "Module dependencies");
                public static readonly AnchorLink ModuleDependencyGraph = new AnchorLink("Glossary", "ModuleDependencyGraph", "Module dependency graph");
                public static readonly AnchorLink ModuleMetadata = new AnchorLink("Glossary", "ModuleMetadata", "Module metadata");
                public static readonly AnchorLink PackageFile = new AnchorLink("Glossary", "PackageFile", "Package file");
                public static readonly AnchorLink PrismPath = new AnchorLink("Glossary", "PrismPath", "Prism path");
                public static readonly AnchorLink ProceduralFlow = new AnchorLink("Glossary", "ProceduralFlow", "Procedural flow");
                public static readonly AnchorLink ProceduralFlowGraph = new AnchorLink("Glossary", "ProceduralFlowGraph", "Procedural flow graph");
                /// <summary>
                /// Shows that the section id and the title differ: the id is Rimd, while the title
                /// is the upper-case RIMD. Changing the title's wording or case leaves the section
                /// id, and anything keyed on it, untouched.
                /// </summary>
                public static readonly AnchorLink Rimd = new AnchorLink("Glossary", "Rimd", "RIMD");
                public static readonly AnchorLink SymbolFile = new AnchorLink("Glossary", "SymbolFile", "Symbol file");
                public static readonly AnchorLink TopologicalOrder = new AnchorLink("Glossary", "TopologicalOrder", "Topological order");
                public static readonly AnchorLink Workspace = new AnchorLink("Glossary", "Workspace", "Workspace");
            }
        }
        /// <summary>
        /// A link-only page: its id, title and description are the only data it carries.
        /// </summary>
        public static class DeclarationSearchFeatureMatrix {
            public static readonly PageLink Link = new PageLink("DeclarationSearchFeatureMatrix", "Declaration search feature matrix", "Prism for AL features per declaration type.");
        }
        /// <summary>
        /// Its FileMenu section id also appears under WorkspaceWindow. The page ids MainWindow and
        /// WorkspaceWindow are what keep the two file menu targets distinct.
        /// </summary>
        public static class MainWindow {
            public static readonly PageLink Link = new PageLink("MainWindow", "Main window", "Prism for AL's main window.");
            public static class Anchors {
                public static readonly AnchorLink FileMenu = new AnchorLink("MainWindow", "FileMenu", "File menu");
                public static readonly AnchorLink HelpMenu = new AnchorLink("MainWindow", "HelpMenu", "Help menu");
                public static readonly AnchorLink TroubleshootMenuItem = new AnchorLink("MainWindow", "TroubleshootMenuItem", "Troubleshoot menu item");
            }
        }
        /// <summary>
        /// Declares thirteen anchors covering the page's options, buttons and checkboxes. The field
        /// names follow a suffix convention: Button, Checkbox, Dropdown. The section ids repeat
        /// those names exactly.
        /// </summary>
        public static class HomePage {
            public static readonly PageLink Link = new PageLink("HomePage", "Home page", "Prism for AL's main window with Home page.");
            public static class Anchors {
                public static readonly AnchorLink PackageResolutionOptions = new AnchorLink("HomePage", "PackageResolutionOptions", "Package resolution options");
                public static readonly AnchorLink SearchDepthValues = new AnchorLink("HomePage", "SearchDepthValues", "Search depth values");
                public static readonly AnchorLink RecentWorkspaces = new AnchorLink("HomePage", "RecentWorkspaces", "Recent workspaces");
                public static readonly AnchorLink PackageResolutionSearchDepthDropdown = new AnchorLink("HomePage", "PackageResolutionSearchDepthDropdown", "Package resolution search depth dropdown");
                public static readonly AnchorLink License = new AnchorLink("HomePage", "License", "License");
                public static readonly AnchorLink FeaturesSummary = new AnchorLink("HomePage", "FeaturesSummary", "Features summary");
                public static readonly AnchorLink OpenWorkspaceButton = new AnchorLink("HomePage", "OpenWorkspaceButton", "Open workspace button");
                /// <summary>
                /// The field and section id spell the acronym as Bc, while the title uses BC. Only
                /// the display title carries the upper-case form.
                /// </summary>
                public static readonly AnchorLink OpenFromBcButton = new AnchorLink("HomePage", "OpenFromBcButton", "Open from BC button");
                public static readonly AnchorLink OpenFolderButton = new AnchorLink("HomePage", "OpenFolderButton", "Open folder button");
                public static readonly AnchorLink OpenPackageButton = new AnchorLink("HomePage", "OpenPackageButton", "Open package button");
                public static readonly AnchorLink FullGraphCheckbox = new AnchorLink("HomePage", "FullGraphCheckbox", "Full graph checkbox");
                public static readonly AnchorLink AutoBuildGraphCheckbox = new AnchorLink("HomePage", "AutoBuildGraphCheckbox", "Auto-build graph checkbox");
                public static readonly AnchorLink MemCacheCheckbox = new AnchorLink("HomePage", "MemCacheCheckbox", "Memcache checkbox");
            }
        }
        public static class FeaturesPage {
            public static readonly PageLink Link = new PageLink("FeaturesPage", "Features page", "Prism for AL's  Features page.");
        }
        /// <summary>
        /// Has one section anchor, PackageCacheOptimization, under the page id PackageCachePage.
        /// </summary>
        public static class PackageCachePage {
            public static readonly PageLink Link = new PageLink("PackageCachePage", "Package cache page", "Prism for AL's Package cache page.");
            public static class Anchors {
                public static readonly AnchorLink PackageCacheOptimization = new AnchorLink("PackageCachePage", "PackageCacheOptimization", "");
            }
        }
        /// <summary>
        /// This page and every page class through FeedbackWindow declare only Link. Giving one of
        /// them sections means nesting an Anchors class whose entries repeat that page's id
        /// literal.
        /// </summary>
        public static class SettingsPage {
            public static readonly PageLink Link = new PageLink("SettingsPage", "Settings page", "Prism for AL's Settings page.");
        }
        public static class AboutPage {
            public static readonly PageLink Link = new PageLink("AboutPage", "About page", "Prism for AL's About page.");
        }
        public static class TrialLicenseWindow {
            public static readonly PageLink Link = new PageLink("TrialLicenseWindow", "Trial license window", "Prism for AL's Trial license window.");
        }
        public static class LicenseKeyWindow {
            public static readonly PageLink Link = new PageLink("LicenseKeyWindow", "License key window", "Prism for AL's License key window.");
        }
        public static class LoadingWindow {
            public static readonly PageLink Link = new PageLink("LoadingWindow", "Loading window", "Prism for AL's workspace loading  window.");
        }
        public static class FeedbackWindow {
            public static readonly PageLink Link = new PageLink("FeedbackWindow", "Feedback window", "Prism for AL's Feedback window.");
        }
        /// <summary>
        /// Declares ten anchors: four menus, a memcache indicator, two buttons and three Go to menu
        /// items. FileMenu repeats a section id from MainWindow, under a different page id.
        /// </summary>
        public static class WorkspaceWindow {
            public static readonly PageLink Link = new PageLink("WorkspaceWindow", "Workspace window", "Prism for AL's Workspace window.");
            public static class Anchors {
                public static readonly AnchorLink FileMenu = new AnchorLink("WorkspaceWindow", "FileMenu", "File menu");
                public static readonly AnchorLink ViewMenu = new AnchorLink("WorkspaceWindow", "ViewMenu", "View menu");
                public static readonly AnchorLink SearchMenu = new AnchorLink("WorkspaceWindow", "SearchMenu", "Search menu");
                public static readonly AnchorLink HistoryMenu = new AnchorLink("WorkspaceWindow", "HistoryMenu", "History menu");
                public static readonly AnchorLink MemcacheConsumptionIndicator = new AnchorLink("WorkspaceWindow", "MemcacheConsumptionIndicator", "Memcache consumption indicator");
                public static readonly AnchorLink StartCodeGraphButton = new AnchorLink("WorkspaceWindow", "StartCodeGraphButton", "Start code graph button");
                public static readonly AnchorLink ReloadButton = new AnchorLink("WorkspaceWindow", "ReloadButton", "Reload button");
                public static readonly AnchorLink GoToPositionMenuItem = new AnchorLink("WorkspaceWindow", "GoToPositionMenuItem", "Go to Position menu item");
                public static readonly AnchorLink GoToPrismPathMenuItem = new AnchorLink("WorkspaceWindow", "GoToPrismPathMenuItem", "Go to Prism Path menu item");
                /// <summary>
                /// The title spells out Visual Studio Code, while the field and section id
                /// abbreviate it to VsCode. The same pattern recurs in ObjectsPanel's
                /// GoToObjectInVsCodeMenuItem.
                /// </summary>
                public static readonly AnchorLink GoToLineInVsCodeMenuItem = new AnchorLink("WorkspaceWindow", "GoToLineInVsCodeMenuItem", "Go to line in Visual Studio Code menu item");
            }
        }
        /// <summary>
        /// Declares six tab anchors. UsingsTab and UsagesTab are also declared under NamespacesPage
        /// with the same section ids, so the page id alone separates the solution tabs from the
        /// namespace tabs.
        /// </summary>
        public static class SolutionPage {
            public static readonly PageLink Link = new PageLink("SolutionPage", "Solution page", "Prism for AL's solution page");
            public static class Anchors {
                public static readonly AnchorLink DetailsTab = new AnchorLink("SolutionPage", "DetailsTab", "Details tab");
                public static readonly AnchorLink DiscoveryTab = new AnchorLink("SolutionPage", "DiscoveryTab", "Discovery tab");
                public static readonly AnchorLink UsingsTab = new AnchorLink("SolutionPage", "UsingsTab", "Usings tab");
                public static readonly AnchorLink UsagesTab = new AnchorLink("SolutionPage", "UsagesTab", "Usages tab");
                public static readonly AnchorLink NamespacesTab = new AnchorLink("SolutionPage", "NamespacesTab", "Namespaces tab");
                public static readonly AnchorLink TranslationsTab = new AnchorLink("SolutionPage", "TranslationsTab", "Translations tab");
            }
        }
        /// <summary>
        /// ObjectsPage and ObjectsPanel, which follows, are separate page ids. Their anchors don't
        /// share any section id.
        /// </summary>
        public static class ObjectsPage {
            public static readonly PageLink Link = new PageLink("ObjectsPage", "Objects page", "Prism for AL's objects page");
            public static class Anchors {
                public static readonly AnchorLink NavigationArrows = new AnchorLink("ObjectsPage", "NavigationArrows", "Navigation arrows");
                public static readonly AnchorLink ViewSelectorButtons = new AnchorLink("ObjectsPage", "ViewSelectorButtons", "View selector buttons");
                public static readonly AnchorLink LanguageSelector = new AnchorLink("ObjectsPage", "LanguageSelector", "Language selector");
            }
        }
        public static class ObjectsPanel {
            public static readonly PageLink Link = new PageLink("ObjectsPanel", "Objects panel", "Prism for AL's objects panel");
            public static class Anchors {
                public static readonly AnchorLink ModuleContextMenu = new AnchorLink("ObjectsPanel", "ModuleContextMenu", "Module context menu");
                public static readonly AnchorLink ObjectContextMenu = new AnchorLink("ObjectsPanel", "ObjectContextMenu", "Object context menu");
                /// <summary>
                /// The field and section id carry an ObjectsPanel prefix, while OutlinePanel's
                /// equivalents are simply FilterDialogue and SettingsDialogue. Each section id is
                /// still qualified by its own page id.
                /// </summary>
                public static readonly AnchorLink ObjectsPanelFilterDialogue = new AnchorLink("ObjectsPanel", "ObjectsPanelFilterDialogue", "Objects panel filter dialogue");
                public static readonly AnchorLink ObjectsPanelSettingsDialogue = new AnchorLink("ObjectsPanel", "ObjectsPanelSettingsDialogue", "Objects panel settings dialogue");
                public static readonly AnchorLink GoToObjectInVsCodeMenuItem = new AnchorLink("ObjectsPanel", "GoToObjectInVsCodeMenuItem", "Go to object in Visual Studio Code menu item");
                public static readonly AnchorLink FindBuiltInFunctionUsagesMenuItem = new AnchorLink("ObjectsPanel", "FindBuiltInFunctionUsagesMenuItem", "Find built-in function usages menu item");
            }
        }
        public static class OutlinePanel {
            public static readonly PageLink Link = new PageLink("OutlinePanel", "Outline panel", "Prism for AL's object outline panel");
            public static class Anchors {
                public static readonly AnchorLink FilterDialogue = new AnchorLink("OutlinePanel", "FilterDialogue", "Filter dialogue");
                public static readonly AnchorLink SettingsDialogue = new AnchorLink("OutlinePanel", "SettingsDialogue", "Settings dialogue");
                public static readonly AnchorLink OverloadedProcedures = new AnchorLink("OutlinePanel", "OverloadedProcedures", "Overloaded procedures");
            }
        }
        /// <summary>
        /// Declares twenty anchors, the most of any page here. The later entries are menu items
        /// whose ids end in MenuItem, and most earlier entries name context menus or display
        /// features of the view.
        /// </summary>
        public static class ObjectView {
            public static readonly PageLink Link = new PageLink("ObjectView", "Object view", "Prism for AL's object view");
            public static class Anchors {
                /// <summary>
                /// The section id uses the spelling Coloring, while the title uses Colouring. They
                /// are independent strings, so correcting either spelling doesn't change the other.
                /// </summary>
                public static readonly AnchorLink SemanticColoring = new AnchorLink("ObjectView", "SemanticColoring", "Semantic colouring");
                public static readonly AnchorLink ImmediateInsights = new AnchorLink("ObjectView", "ImmediateInsights", "Immediate insights");
                /// <summary>
                /// This is a section on the object view page. TransferFieldsWindow, further down,
                /// is a separate page with its own Link.
                /// </summary>
                public static readonly AnchorLink TransferFieldsMapping = new AnchorLink("ObjectView", "TransferFieldsMapping", "Transfer fields mapping");
                public static readonly AnchorLink NavigationAndHistory = new AnchorLink("ObjectView", "NavigationAndHistory", "Navigation and history");
                public static readonly AnchorLink DefaultDeclarationContextMenu = new AnchorLink("ObjectView", "DefaultDeclarationContextMenu", "Default declaration context menu");
                public static readonly AnchorLink ProcedureContextMenu = new AnchorLink("ObjectView", "ProcedureContextMenu", "Procedure context menu");
                public static readonly AnchorLink BackgroundContextMenu = new AnchorLink("ObjectView", "BackgroundContextMenu", "Background context menu");
                public static readonly AnchorLink CodeSectionContextMenu = new AnchorLink("ObjectView", "CodeSectionContextMenu", "Code section context menu");
                public static readonly AnchorLink SelectAndCopyCode = new AnchorLink("ObjectView", "SelectAndCopyCode", "Select and copy code");
                public static readonly AnchorLink InlinedXliffTranslations = new AnchorLink("ObjectView", "InlinedXliffTranslations", "Inlined XLIFF translations");
                public static readonly AnchorLink DeclarationSectionShortcuts = new AnchorLink("ObjectView", "DeclarationSectionShortcuts", "Declaration section shortcuts");
                public static readonly AnchorLink ReachableEventPublishers = new AnchorLink("ObjectView", "ReachableEventPublishers", "Reachable event publishers");
                public static readonly AnchorLink FindUsagesMenuItem = new AnchorLink("ObjectView", "FindUsagesMenuItem", "Find usages menu item");
                public static readonly AnchorLink FindInboundFlowMenuItem = new AnchorLink("ObjectView", "FindInboundFlowMenuItem", "Find inbound flow menu item");
                public static readonly AnchorLink FindOutboundFlowMenuItem = new AnchorLink("ObjectView", "FindOutboundFlowMenuItem", "Find outbound flow menu item");
                /// <summary>
                /// The Show entries for inbound and outbound procedural flow sit beside, but are
                /// distinct from, the Find inbound and Find outbound flow items above. Each of the
                /// four has its own section id.
                /// </summary>
                public static readonly AnchorLink ShowInboundProceduralFlowMenuItem = new AnchorLink("ObjectView", "ShowInboundProceduralFlowMenuItem", "Show inbound procedural flow menu item");
                public static readonly AnchorLink ShowOutboundProceduralFlowMenuItem = new AnchorLink("ObjectView", "ShowOutboundProceduralFlowMenuItem", "Show outbound procedural flow menu item");
                public static readonly AnchorLink CopyCodeToNewWindowMenuItem = new AnchorLink("ObjectView", "CopyCodeToNewWindowMenuItem", "Copy code to new window menu item");
                public static readonly AnchorLink CopyCodeToClipboardMenuItem = new AnchorLink("ObjectView", "CopyCodeToClipboardMenuItem", "Copy code to clipboard menu item");
                /// <summary>
                /// The title spells out without context, while the section id abbreviates it to
                /// NoContext. Both still differ from CopyCodeToClipboardMenuItem above, so the two
                /// targets stay apart.
                /// </summary>
                public static readonly AnchorLink CopyCodeToClipboardNoContextMenuItem = new AnchorLink("ObjectView", "CopyCodeToClipboardNoContextMenuItem", "Copy code to clipboard without context menu item");
            }
        }
        /// <summary>
        /// ExtendedView, SourceView and DependencyView are link-only pages. Each one's description
        /// is the only text that tells them apart beyond their id and title.
        /// </summary>
        public static class ExtendedView {
            public static readonly PageLink Link = new PageLink("ExtendedView", "Extended view", "Prism for AL's extended view.");
        }
        public static class SourceView {
            public static readonly PageLink Link = new PageLink("SourceView", "Source view", "Prism for AL's source view.");
        }
        public static class DependencyView {
            public static readonly PageLink Link = new PageLink("DependencyView", "Dependency view", "Prism for AL's object dependency view.");
        }
        public static class CodeFragmentWindow {
            public static readonly PageLink Link = new PageLink("CodeFragmentWindow", "Code fragment window", "Prism for AL's code fragment.");
        }
        /// <summary>
        /// The four search windows here are link-only pages. Each page id ends in Window, and the
        /// title repeats that word.
        /// </summary>
        public static class FreeTextSearchWindow {
            public static readonly PageLink Link = new PageLink("FreeTextSearchWindow", "Free text search window", "Prism for AL's free text search window.");
        }
        public static class SearchEventPublishersWindow {
            public static readonly PageLink Link = new PageLink("SearchEventPublishersWindow", "Search event publishers window", "Prism for AL's event publisher search window.");
        }
        public static class SearchFieldsWindow {
            public static readonly PageLink Link = new PageLink("SearchFieldsWindow", "Search fields window", "Prism for AL's field search window.");
        }
        public static class SearchProceduresWindow {
            public static readonly PageLink Link = new PageLink("SearchProceduresWindow", "Search procedures window", "Prism for AL's procedure search window.");
        }
        /// <summary>
        /// The class name and page id read GotoPathWindow, while the title reads Go to Prism path
        /// window. Only the title carries the longer wording.
        /// </summary>
        public static class GotoPathWindow {
            public static readonly PageLink Link = new PageLink("GotoPathWindow", "Go to Prism path window", "Prism for AL's go to Prism path window.");
        }
        public static class ModuleGraphPage {
            public static readonly PageLink Link = new PageLink("ModuleGraphPage", "Module graph page", "Prism for AL's module graph page.");
        }
        public static class DiscoveryPage {
            public static readonly PageLink Link = new PageLink("DiscoveryPage", "Discovery page", "Prism for AL's module discovery page.");
        }
        /// <summary>
        /// Declares four tab anchors. UsingsTab and UsagesTab duplicate section ids from
        /// SolutionPage, so any code that keys on the section id without the page id would merge
        /// them.
        /// </summary>
        public static class NamespacesPage {
            public static readonly PageLink Link = new PageLink("NamespacesPage", "Namespaces page", "Prism for AL's namespaces page.");
            public static class Anchors {
                public static readonly AnchorLink MetricsTab = new AnchorLink("NamespacesPage", "MetricsTab", "Metrics tab");
                public static readonly AnchorLink ObjectsTab = new AnchorLink("NamespacesPage", "ObjectsTab", "Objects tab");
                public static readonly AnchorLink UsingsTab = new AnchorLink("NamespacesPage", "UsingsTab", "Usings tab");
                public static readonly AnchorLink UsagesTab = new AnchorLink("NamespacesPage", "UsagesTab", "Usages tab");
            }
        }
        public static class NamespaceUsageDetailsWindow {
            public static readonly PageLink Link = new PageLink("NamespaceUsageDetailsWindow", "Namespace usage details window", "Prism for AL's namespaces usage details window.");
        }
        /// <summary>
        /// Has one section anchor, AvailableReports.
        /// </summary>
        public static class ReportsPage {
            public static readonly PageLink Link = new PageLink("ReportsPage", "Reports page", "Prism for AL's report page.");
            public static class Anchors {
                public static readonly AnchorLink AvailableReports = new AnchorLink("ReportsPage", "AvailableReports", "Available reports");
            }
        }
        public static class CodeGraphPage {
            public static readonly PageLink Link = new PageLink("CodeGraphPage", "Code graph page", "Prism for AL's code graph page.");
        }
        public static class FileExplorerWindow {
            public static readonly PageLink Link = new PageLink("FileExplorerWindow", "File explorer window", "Prism for AL's file explorer window.");
            public static class Anchors {
                public static readonly AnchorLink FileContextMenu = new AnchorLink("FileExplorerWindow", "FileContextMenu", "File context menu");
                public static readonly AnchorLink AlObjectContextMenu = new AnchorLink("FileExplorerWindow", "FileContextMenu", "AL object context menu");
            }
        }
        public static class DiagnosticsPage {
            public static readonly PageLink Link = new PageLink("DiagnosticsPage", "Diagnostics page", "Prism for AL's diagnostics page.");
        }
        public static class BuiltInFunctionUsagesWindow {
            public static readonly PageLink Link = new PageLink("BuiltInFunctionUsagesWindow", "Built-in function usages window", "Prism for AL's Built-in function usages window.");
        }
        public static class UsagesWindow {
            public static readonly PageLink Link = new PageLink("UsagesWindow", "Usages window", "Prism for AL's Built-in function usages window.");
            public static class Anchors {
                public static readonly AnchorLink TemporaryRecordFilter = new AnchorLink("UsagesWindow", "TemporaryRecordFilter", "Temporary record filter");
                /// <summary>
                /// The field and section id read FieldFilterFilter, while the title is Field filter
                /// (assigned/read). The parenthetical appears only in the title, and the section id
                /// contains letters only.
                /// </summary>
                public static readonly AnchorLink FieldFilterFilter = new AnchorLink("UsagesWindow", "FieldFilterFilter", "Field filter (assigned/read)");
                public static readonly AnchorLink CopyToClipboard = new AnchorLink("UsagesWindow", "CopyToClipboard", "Copy to clipboard");
            }
        }
        /// <summary>
        /// Declares two anchors: ShortestPath and FlowFilterDropDown.
        /// </summary>
        public static class FlowsWindow {
            public static readonly PageLink Link = new PageLink("FlowsWindow", "Flows window", "Prism for AL's Flows window.");
            public static class Anchors {
                public static readonly AnchorLink ShortestPath = new AnchorLink("FlowsWindow", "ShortestPath", "Shortest path");
                public static readonly AnchorLink FlowFilterDropDown = new AnchorLink("FlowsWindow", "FlowFilterDropDown", "Flow filter dropdown");
            }
        }
        /// <summary>
        /// Its NodeContextMenu section id is also declared under ExploreTableRelationsWindow. The
        /// page id is what tells the two node menus apart.
        /// </summary>
        public static class ProceduralFlowGraphWindow {
            public static readonly PageLink Link = new PageLink("ProceduralFlowGraphWindow", "Procedural flow graph window", "Visualize control flow in Prism for AL.");
            public static class Anchors {
                public static readonly AnchorLink NodeContextMenu = new AnchorLink("ProceduralFlowGraphWindow", "NodeContextMenu", "Node context menu");
            }
        }
        /// <summary>
        /// Declares three anchors, for the edge, node and selected node context menus.
        /// NodeContextMenu shares its section id with ProceduralFlowGraphWindow, but under a
        /// different page id.
        /// </summary>
        public static class ExploreTableRelationsWindow {
            public static readonly PageLink Link = new PageLink("ExploreTableRelationsWindow", "Explore table relations window", "Explore table relations in Prism for AL.");
            public static class Anchors {
                public static readonly AnchorLink EdgeContextMenu = new AnchorLink("ExploreTableRelationsWindow", "EdgeContextMenu", "Edge context menu");
                public static readonly AnchorLink NodeContextMenu = new AnchorLink("ExploreTableRelationsWindow", "NodeContextMenu", "Node context menu");
                public static readonly AnchorLink SelectedNodeContextMenu = new AnchorLink("ExploreTableRelationsWindow", "SelectedNodeContextMenu", "Selected node context menu");
            }
        }
        public static class ObjectDependencyWindow {
            public static readonly PageLink Link = new PageLink("ObjectDependencyWindow", "Object dependency window", "View object dependencies in a separate window.");
        }
        public static class TransferFieldsWindow {
            public static readonly PageLink Link = new PageLink("TransferFieldsWindow", "Transfer fields window", "View TransferFields mapping Prism for AL.");
        }
        /// <summary>
        /// This page id is separate from Glossary's Rimd term anchor. The two targets share only
        /// the RIMD wording in their titles.
        /// </summary>
        public static class RimdOverviewWindow {
            public static readonly PageLink Link = new PageLink("RimdOverviewWindow", "RIMD overview window", "View which tables are affected executing calling a procedure or trigger in Prism for AL.");
            public static class Anchors {
                public static readonly AnchorLink TableContextMenu = new AnchorLink("RimdOverviewWindow", "TableContextMenu", "Table context menu");
            }
        }
        /// <summary>
        /// Declares two anchors, Install and ViewInPrismForAL. The page id is written with
        /// upper-case AL, as in UsingPrismForAL.
        /// </summary>
        public static class PrismForALConnector {
            public static readonly PageLink Link = new PageLink("PrismForALConnector", "Prism for AL Connector", "Seamless integration with Visual Studio Code.");
            public static class Anchors {
                public static readonly AnchorLink Install = new AnchorLink("PrismForALConnector", "Install", "Install");
                public static readonly AnchorLink ViewInPrismForAL = new AnchorLink("PrismForALConnector", "ViewInPrismForAL", "View in Prism for AL");
            }
        }
        /// <summary>
        /// Declares four anchors: three reports and the open command. Each report's section id ends
        /// in Report, and its title ends in report.
        /// </summary>
        public static class CommandLineInterface {
            public static readonly PageLink Link = new PageLink("CommandLineInterface", "Command-line interface", "Prism for AL's command line interface.");
            public static class Anchors {
                public static readonly AnchorLink ObjectDependenciesReport = new AnchorLink("CommandLineInterface", "ObjectDependenciesReport", "Object dependencies report");
                public static readonly AnchorLink UnreferencedObjectsReport = new AnchorLink("CommandLineInterface", "UnreferencedObjectsReport", "Unreferenced objects report");
                public static readonly AnchorLink OnPremUsagesReport = new AnchorLink("CommandLineInterface", "OnPremUsagesReport", "OnPrem usages report");
                public static readonly AnchorLink OpenCommand = new AnchorLink("CommandLineInterface", "OpenCommand", "Open command");
            }
        }
        /// <summary>
        /// This page id and every Troubleshoot page id below start with Troubleshoot. The titles
        /// leave that word out, and the descriptions begin with it instead.
        /// </summary>
        public static class TroubleshootUnresolvedModules {
            public static readonly PageLink Link = new PageLink("TroubleshootUnresolvedModules", "Unresolved modules", "Troubleshoot unresolved modules.");
        }
        public static class TroubleshootPackagesIgnored {
            public static readonly PageLink Link = new PageLink("TroubleshootPackagesIgnored", "Packages ignored when opening folder", "Troubleshoot packages that are ignored when opening folder.");
        }
        public static class TroubleshootParseErrors {
            public static readonly PageLink Link = new PageLink("TroubleshootParseErrors", "Parse errors", "Troubleshoot parse errors.");
        }
        /// <summary>
        /// Declares twelve anchors, the most of any troubleshooting page. The first five pair page
        /// id TroubleshootOpenFromBC with readable titles: sign-in, on-premises and online
        /// connection errors, download failure and configuration.
        /// </summary>
        public static class TroubleshootOpenFromBC {
            public static readonly PageLink Link = new PageLink("TroubleshootOpenFromBC", "Open from BC", "Troubleshoot open solution from Business Central.");
            public static class Anchors {
                public static readonly AnchorLink EntraSignIn = new AnchorLink("TroubleshootOpenFromBC", "EntraSignIn", "Entra ID sign-in");
                public static readonly AnchorLink OnPremConnectionErrors = new AnchorLink("TroubleshootOpenFromBC", "OnPremConnectionErrors", "On-premises connection errors");
                public static readonly AnchorLink OnlineConnectionErrors = new AnchorLink("TroubleshootOpenFromBC", "OnlineConnectionErrors", "Online connection errors");
                public static readonly AnchorLink DownloadFailed = new AnchorLink("TroubleshootOpenFromBC", "DownloadFailed", "Download failed");
                public static readonly AnchorLink Configuration = new AnchorLink("TroubleshootOpenFromBC", "Configuration", "Configuration");
                public static readonly AnchorLink PowershellOdataServicesConfig = new AnchorLink("TroubleshootOpenFromBC", "PowershellOdataServicesConfig", "");
                public static readonly AnchorLink PowershellDeveloperServicesConfig = new AnchorLink("TroubleshootOpenFromBC", "PowershellDeveloperServicesConfig", "");
                public static readonly AnchorLink GetOdataConfigCode = new AnchorLink("TroubleshootOpenFromBC", "GetOdataConfigCode", "");
                public static readonly AnchorLink GetDeveloperConfigCode = new AnchorLink("TroubleshootOpenFromBC", "GetDeveloperConfigCode", "");
                public static readonly AnchorLink PowershellApiV2Config = new AnchorLink("TroubleshootOpenFromBC", "PowershellApiV2Config", "");
                public static readonly AnchorLink GetApiV2ConfigCode = new AnchorLink("TroubleshootOpenFromBC", "GetApiV2ConfigCode", "");
                public static readonly AnchorLink EntraIdCustomerAdminConsent = new AnchorLink("TroubleshootOpenFromBC", "EntraIdCustomerAdminConsent", "");
            }
        }
        public static class TroubleshootNavigationInaccurate {
            public static readonly PageLink Link = new PageLink("TroubleshootNavigationInaccurate", "Navigation inaccurate", "Troubleshoot inaccurate navigation.");
        }
        /// <summary>
        /// The last page class. Appending a page means adding a nested static class here with its
        /// own Link, and an Anchors class only if the page has sections.
        /// </summary>
        public static class TroubleshootInvalidLicense {
            public static readonly PageLink Link = new PageLink("TroubleshootInvalidLicense", "Invalid license", "Troubleshoot invalid license.");
        }
    }
}
