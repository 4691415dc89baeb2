/*
 * Maps graph node labels onto the coarse kinds of the procedural model. ProceduralNodeLabel reuses
 * the numeric values of the matching NodeLabel members, and ToNodeKind sorts a label into a kind
 * by matching it against single members and contiguous ranges of NodeLabel. The second namespace
 * orders two procedural search results of the same case by their integer fields.
 */
namespace Vallavan.Graph.Procedural
{
  using global::System.Collections;
  using global::Microsoft.FSharp.Core;

  /// The node labels the procedural model tells apart, with the values of the same NodeLabel members, so that a
  /// NodeLabel converts to a ProceduralNodeLabel and back by a cast.
  public enum ProceduralNodeLabel
  {
    /// <summary>
    /// Each value equals its NodeLabel member, so a cast in either direction keeps the value
    /// unchanged.
    /// </summary>
    Module = NodeLabel.module,
    Procedure = NodeLabel.Procedure,
    Trigger = NodeLabel.Trigger,
    UserAction = NodeLabel.UserAction,
    Rimd_Read = NodeLabel.Rimd_Read,
    Rimd_InsertTrue = NodeLabel.Rimd_InsertTrue,
    Rimd_InsertFalse = NodeLabel.Rimd_InsertFalse,
    Rimd_InsertUndefined = NodeLabel.Rimd_InsertUndefined,
    Rimd_ModifyTrue = NodeLabel.Rimd_ModifyTrue,
    Rimd_ModifyFalse = NodeLabel.Rimd_ModifyFalse,
    Rimd_ModifyUndefined = NodeLabel.Rimd_ModifyUndefined,
    Rimd_DeleteTrue = NodeLabel.Rimd_DeleteTrue,
    Rimd_DeleteFalse = NodeLabel.Rimd_DeleteFalse,
    Rimd_DeleteUndefined = NodeLabel.Rimd_DeleteUndefined,
    Rimd_Rename = NodeLabel.Rimd_Rename,
  }

  public static partial class ProceduralNodeKindExtensions
  {
    /// The procedural kind of a node by its label; none for labels the procedural model does not tell apart.
    public static FSharpValueOption<ProceduralNodeKind> ToNodeKind(ProceduralNodeLabel label)
    {
      // The switch runs on NodeLabel because a ProceduralNodeLabel can hold any value of the
      // underlying type, including members such as Table or Event that it does not name.
      var nodeLabel = (NodeLabel)label;
      ProceduralNodeKind kind;
      switch (nodeLabel)
      {
        case NodeLabel.module: kind = ProceduralNodeKind.Module; break;
        // Range patterns depend on the declaration order of NodeLabel: any label whose value lies
        // between Table and DotNet, inclusive, counts as an AlObject.
        case >= NodeLabel.Table and <= NodeLabel.DotNet: kind = ProceduralNodeKind.AlObject; break;
        case NodeLabel.Procedure: kind = ProceduralNodeKind.Procedure; break;
        case NodeLabel.Trigger: kind = ProceduralNodeKind.Trigger; break;
        case NodeLabel.BuiltInFunction: kind = ProceduralNodeKind.BuiltInFunction; break;
        case NodeLabel.UserAction: kind = ProceduralNodeKind.UserAction; break;
        // This range spans the same members, Rimd_Read through Rimd_Rename, that the enum above
        // lists.
        case >= NodeLabel.Rimd_Read and <= NodeLabel.Rimd_Rename: kind = ProceduralNodeKind.Rimd; break;
        case >= NodeLabel.SelfInsertDispatcher and <= NodeLabel.RenameDispatcher: kind = ProceduralNodeKind.Dispatch; break;
        // Declarations are five single labels plus every publisher label from PreInsertPublisher
        // through PostRenamePublisher.
        case NodeLabel.Event or NodeLabel.Variable or NodeLabel.ReturnVariable or NodeLabel.Parameter or NodeLabel.Field
          or (>= NodeLabel.PreInsertPublisher and <= NodeLabel.PostRenamePublisher):
          kind = ProceduralNodeKind.Declaration; break;
        // Any other label, including a value that matches no member, gives ValueNone rather than
        // an error.
        default: return FSharpValueOption<ProceduralNodeKind>.ValueNone;
      }
      return FSharpValueOption<ProceduralNodeKind>.NewValueSome(kind);
    }
  }
}

namespace DispatchSupport
{
  using global::System.Collections;
  using global::Microsoft.FSharp.Core;
  using global::Vallavan.Graph;

  /// Compares two ProceduralGraphSearchResult values of the same case, field by field.
  internal static class ProceduralGraphSearchResultComparison
  {
    /// <summary>
    /// A null comparer is replaced by the F# generic comparer before the fields are compared.
    /// </summary>
    internal static int CompareSameCase(ProceduralGraphSearchResult a, ProceduralGraphSearchResult b, IComparer comp) =>
      CompareSameCaseFields(a, b, comp ?? LanguagePrimitives.GenericComparer);

    /// <summary>
    /// Each case is reduced to three ints: Explored gives (source, target, depth), Unexplored gives
    /// (node, count, 0), and any other case gives all zeros, so two such values compare equal.
    /// </summary>
    internal static int CompareSameCaseFields(ProceduralGraphSearchResult a, ProceduralGraphSearchResult b, IComparer comp)
    {
      (int, int, int) Fields(ProceduralGraphSearchResult r) => r switch
      {
        ProceduralGraphSearchResult.Explored e => (e._sourceNode, e._targetNode, e._depth),
        ProceduralGraphSearchResult.Unexplored u => (u._node, u._count, 0),
        _ => (0, 0, 0),
      };
      var (a1, a2, a3) = Fields(a);
      var (b1, b2, b3) = Fields(b);
      // The comparison is lexicographic. For (3, 5, 1) against (3, 7, 0), the first fields tie and
      // 5 < 7 gives a negative result, without looking at the third field.
      return a1 != b1 ? a1.CompareTo(b1) : a2 != b2 ? a2.CompareTo(b2) : a3.CompareTo(b3);
    }
  }
}
