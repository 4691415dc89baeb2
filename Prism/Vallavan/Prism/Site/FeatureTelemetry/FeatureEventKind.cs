/*
 * Defines the catalogue of feature-event kinds and the groups they belong to. Each kind's
 * attributes carry an id string, one or two version strings and one or more groups.
 * FeatureGroupAttribute holds a group array and FeatureTelemetryAttribute holds a single
 * FeatureEventKind. IFeatureTelemetryContext is the contract that supplies license details, the
 * telemetry-allowed flag, a server request to turn telemetry off, and optional workspace lookups.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.FSharp.Core;
using Vallavan.Index;
using Vallavan.Workspace;

namespace Vallavan.Prism.Site.FeatureTelemetry;

/// <summary>
/// Byte-backed and serializable, so a kind is identified by its number. Numbers come in blocks:
/// Start 0-1, Navigation 5-9, Usages 10-16, CodeGraph 20-26, Visualization 30-32, Code 40-47 then
/// 49, 55, Codelines 60-62, Reports 70-72, Search 80-83, General 90-94. A member without an
/// explicit value counts on from the previous one. Inserting a member mid-block therefore shifts
/// every later member up to the next explicit value.
/// </summary>
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public enum FeatureEventKind : byte
{
	[FeatureId("OpenWorkspace", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Start })]
	OpenWorkspace,
	[FeatureId("OpenFromBc", "4.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Start })]
	OpenFromBc,
	[FeatureId("GoToObject", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Navigation })]
	GoToObject = 5,
	[FeatureId("RemoteNavigation", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Navigation })]
	RemoteNavigation,
	[FeatureId("GoToLineInVsCode", "1.3.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Navigation })]
	GoToLineInVsCode,
	/// <summary>
	/// The id string differs from the member name here, and also for both procedural flow graph
	/// kinds, ImportedExtensionDeclaration and EventSubscriberSourceGenerated, so renaming a member
	/// leaves its id unchanged.
	/// </summary>
	[FeatureId("GoToDeclGroup", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Navigation })]
	GoToShortcut,
	[FeatureId("GoToPrismPath", "3.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Navigation })]
	GoToPrismPath,
	[FeatureId("FindObjectUsages", "1.0.0", "3.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Usages })]
	FindObjectUsages = 10,
	[FeatureId("FindDeclarationUsages", "1.0.0", "3.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Usages })]
	FindDeclarationUsages,
	[FeatureId("FindBuiltInFunctionObjectUsages", "1.0.0", "3.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Usages })]
	FindBuiltInFunctionObjectUsages,
	[FeatureId("UsagesFieldFilterChange", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Usages })]
	UsagesFieldFilterChange,
	[FeatureId("UsagesTemporaryFilterChange", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Usages })]
	UsagesTemporaryFilterChange,
	[FeatureId("UsagesCopyToClipboard", "1.0.0", "3.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Usages })]
	UsagesCopyToClipboard,
	/// <summary>
	/// This member takes 16 inside the Usages number block but belongs to Namespaces, so a number's
	/// block does not decide its group.
	/// </summary>
	[FeatureId("NamespaceToNamespaceObjectUsages", "4.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Namespaces })]
	NamespaceToNamespaceObjectUsages,
	[FeatureId("FindFlowsTo", "2.0.0", "3.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.CodeGraph })]
	FindFlowsTo = 20,
	[FeatureId("FindFlowsFrom", "2.0.0", "3.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.CodeGraph })]
	FindFlowsFrom,
	[FeatureId("FindShortestPath", "2.0.0", "3.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.CodeGraph })]
	FindShortestPath,
	/// <summary>
	/// This member and the next are the only ones given two groups, CodeGraph and Visualization, so
	/// each is listed under both.
	/// </summary>
	[FeatureId("ProceduralFlowGraphTo", "3.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.CodeGraph, FeatureGroup.Visualization })]
	InboundProceduralFlowGraph,
	[FeatureId("ProceduralFlowGraph", "3.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.CodeGraph, FeatureGroup.Visualization })]
	OutboundProceduralFlowGraph,
	[FeatureId("FindReachableCommitting", "3.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.CodeGraph })]
	FindReachableCommitting,
	[FeatureId("RimdOverview", "3.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.CodeGraph })]
	RimdOverview,
	[FeatureId("ModuleGraph", "1.0.0", "3.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Visualization })]
	ModuleGraph = 30,
	[FeatureId("TableRelations", "1.0.0", "3.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Visualization })]
	TableRelations,
	[FeatureId("ExploreTableRelationsNode", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Visualization })]
	ExploreTableRelationsNode,
	[FeatureId("DependencyView", "1.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Code })]
	DependencyView = 40,
	[FeatureId("SourceView", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Code })]
	SourceView,
	[FeatureId("Outline", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Code })]
	Outline,
	[FeatureId("OutlineFilterChange", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Code })]
	OutlineFilterChange,
	[FeatureId("ViewDocumentation", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Code })]
	ViewDocumentation,
	[FeatureId("SelectTranslationLanguage", "2.2.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Code })]
	SelectTranslationLanguage,
	[FeatureId("TransferFields", "1.0.0", "3.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Code })]
	TransferFields,
	[FeatureId("TriggerEvent", "1.1.0", "2.7.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Code })]
	TriggerEvent,
	/// <summary>
	/// The explicit values 49 and 55 leave 48 and 50 to 54 unused.
	/// </summary>
	[FeatureId("Extension", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Code })]
	ImportedExtensionDeclaration = 49,
	[FeatureId("EventSubscriberSourceGeneration", "4.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.SourceGeneration })]
	EventSubscriberSourceGenerated = 55,
	[FeatureId("CodeLineMarking", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Codelines })]
	CodeLineMarking = 60,
	[FeatureId("CodelineCopyToClipboard", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Codelines })]
	CodelineCopyToClipboard,
	[FeatureId("CodelineCopyToNewWindow", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Codelines })]
	CodelineCopyToNewWindow,
	[FeatureId("ObjectDependencies", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Reports })]
	ObjectDependencies = 70,
	[FeatureId("UnreferencedObjects", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Reports })]
	UnreferencedObjects,
	[FeatureId("OnPremProcedureUsages", "2.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Reports })]
	OnPremProcedureUsages,
	[FeatureId("FreeTextSearch", "1.3.0", "3.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Search })]
	FreeTextSearch = 80,
	[FeatureId("FindFields", "1.0.0", "2.7.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Search })]
	FindFields,
	[FeatureId("FindProcedures", "1.0.0", "2.7.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Search })]
	FindProcedures,
	[FeatureId("FindPublishers", "1.4.0", "2.7.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.Search })]
	FindPublishers,
	[FeatureId("ObjectIndexViewSettings", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.General })]
	ObjectIndexViewSettings = 90,
	[FeatureId("ViewSettings", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.General })]
	ViewSettings,
	[FeatureId("ViewPackageCache", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.General })]
	ViewPackageCache,
	[FeatureId("OptimizePackageCache", "1.0.1", "3.1.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.General })]
	OptimizePackageCache,
	/// <summary>
	/// SendFeedback takes 94, the highest value, well inside the byte range of 0 to 255.
	/// </summary>
	[FeatureId("SendFeedback", "1.0.0")]
	[FeatureGroup(new FeatureGroup[] { FeatureGroup.General })]
	SendFeedback
}

/// <summary>
/// Values run from Start 0 to Search 5, then Reports jumps to 7 and leaves 6 unused; Code through
/// General take 8 to 12, so inserting a member after Reports shifts every later value.
/// </summary>
[CompilationMapping(SourceConstructFlags.ObjectType)]
[Serializable]
public enum FeatureGroup : byte
{
	Start,
	Navigation,
	Codelines,
	Usages,
	/// <summary>
	/// Only this member and SourceGeneration carry a Display name with a space; the other members
	/// have none.
	/// </summary>
	[Display(Name = "Code Graph")]
	CodeGraph,
	Search,
	Reports = 7,
	Code,
	[Display(Name = "Source Generation")]
	SourceGeneration,
	Namespaces,
	Visualization,
	General
}

[CompilationMapping(SourceConstructFlags.ObjectType)]
[AttributeUsage(AttributeTargets.Field)]
[Sealed]
[Serializable]
public sealed partial class FeatureGroupAttribute : Attribute
{
	/// <summary>
	/// AttributeUsage restricts this attribute to fields, and each enum member is a field.
	/// </summary>
	internal FeatureGroup[] groups;
}

[CompilationMapping(SourceConstructFlags.ObjectType)]
[Sealed]
[Serializable]
public sealed class FeatureTelemetryAttribute : Attribute
{
	/// <summary>
	/// With no AttributeUsage of its own, this attribute takes the defaults: any target, at most
	/// once per target, and inherited.
	/// </summary>
	internal FeatureEventKind metric;
}

[CompilationMapping(SourceConstructFlags.ObjectType)]
[Interface]
public interface IFeatureTelemetryContext
{
	string LicenseProfile { get; }

	string LicenseMachineCode { get; }

	/// <summary>
	/// A value option, so an absent hash is ValueNone rather than null.
	/// </summary>
	FSharpValueOption<string> LicenseHash { get; }

	bool IsTelemetryAllowed { get; }

	void ServerDisableTelemetry();

	/// <summary>
	/// Both lookups take a WorkspaceId and return a value option, so callers match on ValueNone
	/// instead of testing for null.
	/// </summary>
	FSharpValueOption<WorkspaceSymbolIndex> TryFindSymbols(WorkspaceId workspaceId);

	FSharpValueOption<WorkspaceSourceRef> TryFindSourceRef(WorkspaceId workspaceId);
}
