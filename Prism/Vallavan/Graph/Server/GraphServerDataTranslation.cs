/*
 * Turns graph server node data into a semantic link, choosing the link kind from which inputs are
 * present.
 */
using Microsoft.FSharp.Core;
using Vallavan.Semantics;
using Vallavan.Syntax;
using Vallavan.Workspace;
using DispatchSupport;

namespace Vallavan.Graph.Server;

[RequireQualifiedAccess]
public static class GraphServerDataTranslation
{
    internal static Basis.ATrace trace => AsyncWorkflows.DataTranslationTrace;

    /// <summary>
    /// A position wins: it gives a code-line link, with the object attached when qoref is Some.
    /// Without a position, Some qoref gives an external object link with no usage metadata.
    /// Otherwise ValueNone is returned. The node id and label are ignored. The null checks work
    /// because F# represents None as null.
    /// </summary>
    public static FSharpValueOption<SemanticAnalysis.Link> TryToLink(
        FSharpOption<QualifiedObjectReference> qoref,
        int _nodeId,
        NodeLabel _nodeLabel,
        FSharpValueOption<int> position
    ) {
        if (position.IsSome) {
            var linkbyPosition =
                SemanticAnalysis.Link.NewCodeLineLink(position.Item);

            return FSharpValueOption<SemanticAnalysis.Link>.NewValueSome(
                qoref is not null
                    ? linkbyPosition.WithObject(qoref.Value)
                    : linkbyPosition);
        }
        else if (qoref is not null) {
            var objectLink =
                SemanticAnalysis.Link.NewExternalObjectLink(
                    qoref.Value,
                    FSharpValueOption<SemanticAnalysis.ObjectUsageMetadata>.ValueNone);

            return FSharpValueOption<SemanticAnalysis.Link>.NewValueSome(objectLink);
        }

        return FSharpValueOption<SemanticAnalysis.Link>.ValueNone;
    }
}
