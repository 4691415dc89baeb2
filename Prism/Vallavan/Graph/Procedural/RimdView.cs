/*
 * Gives a read-only view of one Rimd node in a procedural graph model, wrapping a NodeView that
 * holds the model reference and the node id. The node's label, its incoming and outgoing flow
 * neighbour sets, and a decoded Rimd operation are all read from the model on each access. The
 * view stores no node data of its own, so it is only as valid as the model and id it points to.
 * Equality and hashing delegate entirely to the wrapped NodeView.
 */
#pragma warning disable 1182

namespace Vallavan.Graph.Procedural
{
  using global::System;
  using global::System.Xml;
  using global::System.Xml.Linq;
  using global::System.Text;
  using global::System.Text.Json;
  using global::System.Reflection;
  using global::System.Collections;
  using global::System.Collections.Frozen;
  using global::System.Threading;
  using global::System.Diagnostics;
  using global::System.Diagnostics.CodeAnalysis;
  using global::System.Runtime.InteropServices;
  using global::System.Threading.Tasks;
  using global::Microsoft.FSharp.Core;

  [Serializable]
  [Struct]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public readonly struct RimdView: IEquatable<RimdView>, IStructuralEquatable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly NodeView nodeView;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public NodeView View
    {
      [DebuggerNonUserCode]
      get
      {
        return nodeView;
      }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Graph.Procedural.RimdView))]
    public RimdView(NodeView view)
    {
      this.nodeView = view;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Vallavan.Graph.Procedural.RimdView, string>>(new PrintfFormat<FSharpFunc<global::Vallavan.Graph.Procedural.RimdView, string>, Unit, string, string, global::Vallavan.Graph.Procedural.RimdView>("%+A")).Invoke(this);
    }

    /// <summary>
    /// The seed num is 0, so both shift terms vanish. The result is the constant plus the NodeView
    /// hash, and it wraps on overflow in the default unchecked context.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int num = 0;
      int num1 = -1640531527;
      NodeView view = this.View;
      return num1 + ((view.GetHashCode(comp) + ((num << 6) + (num >> 2))));
    }

    public override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(global::Vallavan.Graph.Procedural.RimdView obj, IEqualityComparer comp)
    {
      NodeView view = this.View;
      NodeView view1 = obj.View;
      // Equality passes the comparer through to the NodeView, so the two hashing and equality
      // paths stay consistent.
      return view.Equals(view1, comp);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (obj is global::Vallavan.Graph.Procedural.RimdView) {
        global::Vallavan.Graph.Procedural.RimdView rimdView = (global::Vallavan.Graph.Procedural.RimdView)obj;
        return this.Equals(rimdView, comp);
      }
      return false;
    }

    public int Id
    {
      get
      {
        // The id comes straight from the NodeView without a model lookup.
        return this.nodeView.nodeId;
      }
    }

    public ProceduralNodeLabel Label
    {
      get
      {
        ref readonly NodeView local = ref this.nodeView;
        // The node id indexes the model's label array directly. An id outside that array's range
        // fails here rather than returning a default label.
        return local.modelRef.labelArray[local.nodeId];
      }
    }

    public FrozenSet<int> FlowIn
    {
      get
      {
        ref readonly NodeView local = ref this.nodeView;
        FrozenSet<int> set = null;
        // A node with no entry in flowInMap gets FrozenSet.Empty instead of null, so callers can
        // enumerate or test membership without a null check.
        if (local.modelRef.flowInMap.TryGetValue(local.nodeId, out set)) {
          return set;
        }
        return FrozenSet<int>.Empty;
      }
    }

    public FrozenSet<int> FlowOut
    {
      get
      {
        ref readonly NodeView local = ref this.nodeView;
        FrozenSet<int> set = null;
        // Outgoing flow follows the same rule: a missing entry yields the empty frozen set.
        if (local.modelRef.flowOutMap.TryGetValue(local.nodeId, out set)) {
          return set;
        }
        return FrozenSet<int>.Empty;
      }
    }

    public FSharpValueOption<Rimd> Details
    {
      get
      {
        ref readonly NodeView local = ref this.nodeView;
        // Eleven flat labels map to Rimd cases. Read and Rename carry no payload. Insert, Modify
        // and Delete each carry a ThreeValuedLogic value of True, False or Undefined. For example,
        // Rimd_ModifyFalse gives ValueSome(Modify(False)).
        switch (local.modelRef.labelArray[local.nodeId]) {
          case ProceduralNodeLabel.Rimd_Read:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.Read);
          case ProceduralNodeLabel.Rimd_InsertTrue:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.NewInsert(Basis.ThreeValuedLogic.True));
          case ProceduralNodeLabel.Rimd_InsertFalse:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.NewInsert(Basis.ThreeValuedLogic.False));
          case ProceduralNodeLabel.Rimd_InsertUndefined:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.NewInsert(Basis.ThreeValuedLogic.Undefined));
          case ProceduralNodeLabel.Rimd_ModifyTrue:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.NewModify(Basis.ThreeValuedLogic.True));
          case ProceduralNodeLabel.Rimd_ModifyFalse:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.NewModify(Basis.ThreeValuedLogic.False));
          case ProceduralNodeLabel.Rimd_ModifyUndefined:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.NewModify(Basis.ThreeValuedLogic.Undefined));
          case ProceduralNodeLabel.Rimd_DeleteTrue:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.NewDelete(Basis.ThreeValuedLogic.True));
          case ProceduralNodeLabel.Rimd_DeleteFalse:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.NewDelete(Basis.ThreeValuedLogic.False));
          case ProceduralNodeLabel.Rimd_DeleteUndefined:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.NewDelete(Basis.ThreeValuedLogic.Undefined));
          case ProceduralNodeLabel.Rimd_Rename:
            return FSharpValueOption<Rimd>.NewValueSome(Rimd.Rename);
          // Any label outside the eleven Rimd labels gives ValueNone, so Details can be read
          // safely on a view whose node has some other label.
          default:
            return FSharpValueOption<Rimd>.ValueNone;
        }
      }
    }

    public bool Equals(global::Vallavan.Graph.Procedural.RimdView obj)
    {
      // This overload uses NodeView's default equality, whereas the comparer overload passes the
      // comparer on.
      return this.View.Equals(obj.View);
    }

    public override bool Equals(object obj)
    {
      // Null or an object of another type gives false.
      if (obj is global::Vallavan.Graph.Procedural.RimdView) {
        global::Vallavan.Graph.Procedural.RimdView rimdView = (global::Vallavan.Graph.Procedural.RimdView)obj;
        NodeView view = this.View;
        return view.Equals(rimdView.View);
      }
      return false;
    }
  }
}
