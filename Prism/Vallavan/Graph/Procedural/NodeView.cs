/*
 * Points at one node of a ProceduralModel by pairing the model with an integer node id, and
 * answers questions about that node by looking the id up in the model's internal maps and label
 * array. Optional facts such as parent, position, name and method kind come back as value options.
 * Set-valued facts such as children and flows come back as an empty set when the node has no
 * entry. Two views are equal when their models are equal and their ids match, so views built over
 * separate but equal models compare equal.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Vallavan.Graph.Procedural
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [StructAttribute]
    public readonly struct NodeView : IEquatable<NodeView>, IStructuralEquatable
    {
        /// <summary>
        /// Every view into the same model shares this reference; the view never copies or changes
        /// the model.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ProceduralModel modelRef;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int nodeId;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public ProceduralModel Model
        {
            [DebuggerNonUserCode]
            get
            {
                return modelRef;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int Id
        {
            [DebuggerNonUserCode]
            get
            {
                return nodeId;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NodeView))]
        public NodeView(ProceduralModel model, int id)
        {
            // Nothing ties the id to the model here. An id outside the label array only fails
            // later, when Label or FullLabel is read.
            modelRef = model;
            nodeId = id;
        }

        public override string ToString()
        {
            // %+A prints Model and Id, and printing Model expands the whole ProceduralModel, so
            // the text grows with the model's size.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NodeView, string>>(new PrintfFormat<FSharpFunc<NodeView, string>, Unit, string, string, NodeView>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            // With num starting at 0, this line yields -1640531527 + nodeId, so id 7 gives
            // -1640531520. The next line shifts that value left by 6 and right by 2 before adding
            // the model's hash, so the order in which id and model are mixed matters.
            num = -1640531527 + (nodeId + ((num << 6) + (num >> 2)));
            num = -1640531527 + (modelRef.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            return num;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(NodeView obj, IEqualityComparer comp)
        {
            ProceduralModel obj3 = obj.modelRef;
            // The model is compared first, through the supplied comparer, and the ids only after
            // that. This needs a non-null model, which a default NodeView lacks.
            if (modelRef.Equals(obj3, comp))
            {
                return nodeId == obj.nodeId;
            }

            return false;
        }

        public bool Equals(object? obj, IEqualityComparer comp)
        {
            if (obj is NodeView view)
            {
                return Equals(view, comp);
            }

            return false;
        }

        public ProceduralNodeLabel Label
        {
            get
            {
                // Indexes the label array directly by id, so the id must lie between 0 and the
                // array length minus 1 or the read throws.
                return modelRef.labelArray[nodeId];
            }
        }

        public NodeLabel FullLabel
        {
            get
            {
                // Reads the same label entry as Label and converts it to NodeLabel with an
                // explicit cast.
                return (NodeLabel)modelRef.labelArray[nodeId];
            }
        }

        public FSharpValueOption<int> Parent
        {
            get
            {
                int value = default(int);
                // A node with no parent entry yields ValueNone rather than a default 0 that could
                // be mistaken for node 0.
                if (modelRef.parentMap.TryGetValue(nodeId, out value))
                {
                    return FSharpValueOption<int>.NewValueSome(value);
                }

                return FSharpValueOption<int>.ValueNone;
            }
        }

        public FrozenSet<int> Children
        {
            get
            {
                FrozenSet<int> value = null;
                if (modelRef.childrenMap.TryGetValue(nodeId, out value))
                {
                    return value;
                }

                // A missing entry returns the shared empty set, so callers can enumerate the
                // result without a null check.
                return FrozenSet<int>.Empty;
            }
        }

        public FrozenSet<int> FlowIn
        {
            get
            {
                FrozenSet<int> value = null;
                if (modelRef.flowInMap.TryGetValue(nodeId, out value))
                {
                    return value;
                }

                // Same fallback as Children: a node with no flow-in entry reports an empty set.
                return FrozenSet<int>.Empty;
            }
        }

        public FrozenSet<int> FlowOut
        {
            get
            {
                FrozenSet<int> value = null;
                if (modelRef.flowOutMap.TryGetValue(nodeId, out value))
                {
                    return value;
                }

                // Same fallback as Children: a node with no flow-out entry reports an empty set.
                return FrozenSet<int>.Empty;
            }
        }

        public FSharpValueOption<int> Position
        {
            get
            {
                int value = default(int);
                if (modelRef.positionMap.TryGetValue(nodeId, out value))
                {
                    // A missing position is ValueNone, which keeps 0 free to be a real position.
                    return FSharpValueOption<int>.NewValueSome(value);
                }

                return FSharpValueOption<int>.ValueNone;
            }
        }

        public FSharpValueOption<string> Name
        {
            get
            {
                string? value = null;
                if (modelRef.nameMap.TryGetValue(nodeId, out value))
                {
                    // Only nodes with an entry in the name map report a name; all others give
                    // ValueNone.
                    return FSharpValueOption<string>.NewValueSome(value);
                }

                return FSharpValueOption<string>.ValueNone;
            }
        }

        public FSharpValueOption<MethodKind> MethodKind
        {
            get
            {
                MethodKind value = default(MethodKind);
                // MethodKind is a value type, so ValueNone is what separates "no entry" from its
                // default value.
                if (modelRef.methodKindMap.TryGetValue(nodeId, out value))
                {
                    return FSharpValueOption<MethodKind>.NewValueSome(value);
                }

                return FSharpValueOption<MethodKind>.ValueNone;
            }
        }

        public bool Equals(NodeView obj)
        {
            // Models are compared with ProceduralModel.Equals, which checks their maps one by one,
            // and only then are the ids compared. So two views over distinct model instances with
            // equal contents are equal.
            if (modelRef.Equals(obj.modelRef))
            {
                return nodeId == obj.nodeId;
            }

            return false;
        }

        public override bool Equals(object? obj)
        {
            if (obj is NodeView view)
            {
                return Equals(view);
            }

            return false;
        }
    }
}
