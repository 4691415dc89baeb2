/*
 * Classifies a graph node, given as a NodeView, into typed views so callers can branch on what
 * kind of node it is. Most matchers read the node's label from the model's label array at the node
 * id and turn it into a ProceduralNodeKind through ToNodeKind. They return the typed view only
 * when that kind's tag matches. AsAlObject instead checks whether the model's object symbol map
 * holds the node id. Every matcher returns ValueNone on a mismatch, and each typed view is built
 * from the same NodeView.
 */
using Microsoft.FSharp.Core;
using Vallavan.Graph.Procedural;

namespace Vallavan.Graph.Procedural;

public static class ProceduralNodeViewActivePatterns
{
    /// <summary>
    /// The Struct return attribute lets F# use these methods as struct partial active patterns that
    /// yield a ValueOption rather than a heap-allocated option.
    /// </summary>
    [return: Struct]
    public static FSharpValueOption<ModuleView> AsModule(NodeView view)
    {
        // If ToNodeKind finds no kind for the label, this falls through to ValueNone, the same
        // result as a node of another kind.
        var kind = ProceduralNodeKindExtensions.ToNodeKind(view.modelRef.labelArray[view.nodeId]);

        if (kind.IsSome)
        {
            var alNodeK = kind.Value;
            if (alNodeK.Tag == ProceduralNodeKind.Tags.Module)
            {
                return FSharpValueOption<ModuleView>.NewValueSome(new ModuleView(view));
            }
        }

        return FSharpValueOption<ModuleView>.ValueNone;
    }

    [return: Struct]
    public static FSharpValueOption<AlObjectView> AsAlObject(NodeView view)
    {
        // This match depends only on the symbol map, not the label, so one node can match both
        // AsAlObject and one of the kind-based patterns.
        if (view.modelRef.objectSymbolMap.ContainsKey(view.nodeId))
        {
            return FSharpValueOption<AlObjectView>.NewValueSome(new AlObjectView(view));
        }

        return FSharpValueOption<AlObjectView>.ValueNone;
    }

    [return: Struct]
    public static FSharpValueOption<ProcedureView> AsProcedure(NodeView view)
    {
        var kind = ProceduralNodeKindExtensions.ToNodeKind(view.modelRef.labelArray[view.nodeId]);

        if (kind.IsSome)
        {
            var alNodeK = kind.Value;
            if (alNodeK.Tag == ProceduralNodeKind.Tags.Procedure)
            {
                return FSharpValueOption<ProcedureView>.NewValueSome(new ProcedureView(view));
            }
        }

        return FSharpValueOption<ProcedureView>.ValueNone;
    }

    [return: Struct]
    public static FSharpValueOption<TriggerView> AsTrigger(NodeView view)
    {
        var kind = ProceduralNodeKindExtensions.ToNodeKind(view.modelRef.labelArray[view.nodeId]);

        if (kind.IsSome)
        {
            var alNodeK = kind.Value;
            if (alNodeK.Tag == ProceduralNodeKind.Tags.Trigger)
            {
                return FSharpValueOption<TriggerView>.NewValueSome(new TriggerView(view));
            }
        }

        return FSharpValueOption<TriggerView>.ValueNone;
    }

    [return: Struct]
    public static FSharpValueOption<RimdView> AsRimd(NodeView view)
    {
        var kind = ProceduralNodeKindExtensions.ToNodeKind(view.modelRef.labelArray[view.nodeId]);

        if (kind.IsSome)
        {
            var alNodeK = kind.Value;
            if (alNodeK.Tag == ProceduralNodeKind.Tags.Rimd)
            {
                return FSharpValueOption<RimdView>.NewValueSome(new RimdView(view));
            }
        }

        return FSharpValueOption<RimdView>.ValueNone;
    }

    [return: Struct]
    public static FSharpValueOption<UserActionView> AsUserAction(NodeView view)
    {
        var kind = ProceduralNodeKindExtensions.ToNodeKind(view.modelRef.labelArray[view.nodeId]);

        if (kind.IsSome)
        {
            var alNodeK = kind.Value;
            if (alNodeK.Tag == ProceduralNodeKind.Tags.UserAction)
            {
                return FSharpValueOption<UserActionView>.NewValueSome(new UserActionView(view));
            }
        }

        return FSharpValueOption<UserActionView>.ValueNone;
    }


    /// <summary>
    /// For example, a node whose label maps to the Declaration tag gets a DeclarationView. A node
    /// that maps to Procedure gets ValueNone here and matches AsProcedure instead.
    /// </summary>
    [return: Struct]
    public static FSharpValueOption<DeclarationView> AsDeclaration(NodeView view)
    {
        var kind = ProceduralNodeKindExtensions.ToNodeKind(view.modelRef.labelArray[view.nodeId]);

        if (kind.IsSome)
        {
            var alNodeK = kind.Value;
            if (alNodeK.Tag == ProceduralNodeKind.Tags.Declaration)
            {
                return FSharpValueOption<DeclarationView>.NewValueSome(new DeclarationView(view));
            }
        }

        return FSharpValueOption<DeclarationView>.ValueNone;
    }


}

[AutoOpen]
public static partial class ProceduralNodeKindExtensions
{
    /// <summary>
    /// Returns the kind option with no tag check, for callers that branch on the tag themselves
    /// instead of using the typed patterns.
    /// </summary>
    public static FSharpValueOption<ProceduralNodeKind> GetNodeKind(NodeView view)
    {
        return ToNodeKind(view.modelRef.labelArray[view.nodeId]);
    }
}
