/*
 * Collects a procedural code graph into one in-memory model of node-keyed dictionaries and
 * per-kind index sets. ProceduralGraphWriter implements the ICodeGraphWriter callbacks: it assigns
 * node ids, keeps the id of the node being written, and routes labels, properties and edges into
 * its ProceduralModelBuilder. ProceduralModelBuilder.Add takes the same kinds of facts as
 * ProceduralAtom values, one at a time, and BuildThreadSafeAsync starts a mailbox processor for
 * them. Node properties need the order StartWriteNode, then WriteProperty calls, then
 * StopWriteNode, because properties are filed under the id held between those two calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Vallavan.Graph.Procedural
{
    /// <summary>
    /// Options record with one value, the commit id, which alone decides equality, ordering and
    /// hashing.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ProceduralModelBuilderOptions : IEquatable<ProceduralModelBuilderOptions>, IStructuralEquatable, IComparable<ProceduralModelBuilderOptions>, IComparable, System.Collections.IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int commitIdValue;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int CommitId
        {
            [DebuggerNonUserCode]
            get
            {
                return this.commitIdValue;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProceduralModelBuilderOptions))]
        public ProceduralModelBuilderOptions(int commitId)
        {
            this.commitIdValue = commitId;
        }

        public sealed override string ToString()
        {
            return PrintFormatToString<FSharpFunc<ProceduralModelBuilderOptions, string>>(
                    new PrintfFormat<FSharpFunc<ProceduralModelBuilderOptions, string>, Unit, string, string, ProceduralModelBuilderOptions>("%+A"))
                .Invoke(this);
        }

        public int CompareTo(ProceduralModelBuilderOptions obj)
        {
            if (this is not null)
            {
                if (!(obj is null))
                {
                    var otherCommitId = obj.commitIdValue;
                    // Each comparison becomes 1 or 0 and the two are subtracted, so the result is
                    // -1, 0 or 1: with commit ids 5 and 3 it is 1 - 0 = 1, and with 3 and 5 it is
                    // 0 - 1 = -1.
                    return (this.commitIdValue > otherCommitId ? 1 : 0) - (this.commitIdValue < otherCommitId ? 1 : 0);
                }

                // Any instance sorts after a null argument.
                return 1;
            }

            return !(obj is null) ? -1 : 0;
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is not a
            // ProceduralModelBuilderOptions, so values of other types cannot be compared.
            return this.CompareTo((ProceduralModelBuilderOptions)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var proceduralModelBuilderOptions2 = (ProceduralModelBuilderOptions)obj;
            if (this is not null)
            {
                if ((ProceduralModelBuilderOptions)obj is not null)
                {
                    var otherCommitId = proceduralModelBuilderOptions2.commitIdValue;
                    return (this.commitIdValue > otherCommitId ? 1 : 0) - (this.commitIdValue < otherCommitId ? 1 : 0);
                }

                return 1;
            }

            return (ProceduralModelBuilderOptions)obj is null ? 0 : -1;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is not null)
            {
                var num = 0;
                // Because num starts at 0, the shift terms add nothing and the hash is the
                // constant plus the commit id: commit id 10 gives -1640531527 + 10 = -1640531517.
                num = -1640531527 + (this.commitIdValue + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            var comp = LanguagePrimitives.GenericEqualityComparer;
            return ((IStructuralEquatable)this).GetHashCode(comp);
        }

        public bool Equals(ProceduralModelBuilderOptions obj, IEqualityComparer comp)
        {
            return this is not null ? !(obj is null) && this.commitIdValue == obj.commitIdValue : obj is null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var optionValue = obj as ProceduralModelBuilderOptions;
            // Null or any other type gives false before the typed comparison runs.
            return optionValue is not null && this.Equals(optionValue, comp);
        }

        public bool Equals(ProceduralModelBuilderOptions obj)
        {
            return this is not null ? !(obj is null) && this.commitIdValue == obj.commitIdValue : obj is null;
        }

        public sealed override bool Equals(object obj)
        {
            var optionValue = obj as ProceduralModelBuilderOptions;
            return optionValue is not null && ((IEquatable<ProceduralModelBuilderOptions>)this).Equals(optionValue);
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Sealed]
    public sealed partial class ProceduralModelBuilder
    {
        /// <summary>
        /// Every dictionary and set below is keyed by graph node id.
        /// </summary>
        internal ProceduralModelBuilderOptions options;

        internal Dictionary<int, Guid> moduleIds;

        internal Dictionary<int, int> objectSymbols;

        internal Dictionary<int, int> parents;

        /// <summary>
        /// One-to-many maps are filled only through addOneToMany, which creates the set the first
        /// time a key is seen.
        /// </summary>
        internal Dictionary<int, HashSet<int>> children;

        internal Dictionary<int, HashSet<int>> flowIn;

        internal Dictionary<int, HashSet<int>> flowOut;

        internal Dictionary<int, int> positions;

        internal Dictionary<int, string> names;

        internal Dictionary<int, HashSet<int>> annotations;

        internal Dictionary<int, MethodKind> methodKinds;

        /// <summary>
        /// Filled only by ProceduralGraphWriter.StartWriteNode; a Label atom passed to Add updates
        /// the index sets and never this map.
        /// </summary>
        internal Dictionary<int, ProceduralNodeLabel> labels;

        /// <summary>
        /// Each index set holds the ids of nodes of one kind; HashSet ignores repeats, so a node
        /// can be registered more than once without error.
        /// </summary>
        internal HashSet<int> modulesIndex;

        internal HashSet<int> alObjectsIndex;

        internal HashSet<int> declarationsIndex;

        internal HashSet<int> proceduresIndex;

        internal HashSet<int> triggersIndex;

        internal HashSet<int> userActionsIndex;

        internal HashSet<int> rimdsIndex;

        /// <summary>
        /// Files one atom according to its tag. The single-valued dictionaries use Dictionary.Add,
        /// which throws ArgumentException when the same node id arrives twice for that map.
        /// </summary>
        public void Add(ProceduralAtom atom)
        {
            switch (atom.Tag)
            {
                case 0:
                {
                    var moduleIdData = (ProceduralAtom.ModuleId)atom;
                    this.moduleIds.Add(moduleIdData.item1, moduleIdData.item2);
                    return;
                }
                case 1:
                {
                    var objectSymbolData = (ProceduralAtom.ObjectSymbol)atom;
                    var symbol = objectSymbolData.item2;
                    var nodeId = objectSymbolData.item1;
                    this.objectSymbols.Add(nodeId, symbol);
                    // An object symbol also marks its node as an object, in the same index a Label
                    // atom with kind tag 1 uses.
                    var flag = this.alObjectsIndex.Add(nodeId);
                    return;
                }
                case 2:
                {
                    var parentData = (ProceduralAtom.Parent)atom;
                    this.parents.Add(parentData.item1, parentData.item2);
                    return;
                }
                case 3:
                {
                    var childData = (ProceduralAtom.Child)atom;
                    var childId = childData.item1;
                    var nodeId = childData.item2;
                    // The atom's first item is the key and its second is added to that key's set.
                    this.addOneToMany(this.children, childId, nodeId);
                    return;
                }
                case 4:
                {
                    var flowInData = (ProceduralAtom.FlowIn)atom;
                    var flowId = flowInData.item2;
                    var nodeId = flowInData.item1;
                    this.addOneToMany(this.flowIn, nodeId, flowId);
                    return;
                }
                case 5:
                {
                    var flowOutData = (ProceduralAtom.FlowOut)atom;
                    var flowId = flowOutData.item2;
                    var nodeId = flowOutData.item1;
                    this.addOneToMany(this.flowOut, nodeId, flowId);
                    return;
                }
                case 6:
                {
                    var positionData = (ProceduralAtom.Position)atom;
                    this.positions.Add(positionData.item1, positionData.item2);
                    return;
                }
                case 7:
                {
                    var nameData = (ProceduralAtom.Name)atom;
                    this.names.Add(nameData.item1, nameData.item2);
                    return;
                }
                case 8:
                {
                    var methodKindData = (ProceduralAtom.MethodKind)atom;
                    this.methodKinds.Add(methodKindData.item1, methodKindData.item2);
                    return;
                }
                // Tags 9 and 11 are accepted and ignored.
                case 9:
                    return;
                case 10:
                {
                    var labelData = (ProceduralAtom.Label)atom;
                    var nodeId = labelData.item1;
                    var nodeLabel = labelData.item2;
                    // Labels with no node kind are ignored; otherwise the kind's tag picks the
                    // index set.
                    var kind = ProceduralNodeKindExtensions.ToNodeKind(nodeLabel);
                    if (kind.IsNone)
                        return;
                    var item = kind.Value;
                    switch (item.Tag)
                    {
                        case 0:
                        {
                            var flag = this.modulesIndex.Add(nodeId);
                            return;
                        }
                        case 1:
                        {
                            var flag = this.alObjectsIndex.Add(nodeId);
                            return;
                        }
                        case 2:
                        {
                            var flag = this.proceduresIndex.Add(nodeId);
                            return;
                        }
                        case 3:
                        {
                            var flag = this.triggersIndex.Add(nodeId);
                            return;
                        }
                        case 4:
                        {
                            var flag = this.declarationsIndex.Add(nodeId);
                            return;
                        }
                        // Kind tags 5 and 8 have no index set and are dropped.
                        case 5:
                            return;
                        case 6:
                        {
                            var flag = this.rimdsIndex.Add(nodeId);
                            return;
                        }
                        case 7:
                        {
                            var flag = this.userActionsIndex.Add(nodeId);
                            return;
                        }
                        case 8:
                            return;
                    }

                    break;
                }
                case 11:
                    return;
            }
        }

        /// <summary>
        /// Starts the processor immediately with a factory built from the options. When no token is
        /// given, the start call receives no token value. A mailbox processor handles posted
        /// messages one after another.
        /// </summary>
        public static FSharpMailboxProcessor<ProceduralAtom> BuildThreadSafeAsync(
            ProceduralModelBuilderOptions options,
            [OptionalArgument]
            FSharpOption<CancellationToken> cancellationToken)
        {
            return FSharpMailboxProcessor<ProceduralAtom>.Start(
                new DispatchSupport.ProceduralModelOperations.MailboxProcessorFactory(options),
                cancellationToken);
        }

        /// <summary>
        /// Adds value to the set stored under nodeId, creating and storing an empty set on the
        /// first call for that key. For example, calls with (7, 1) and then (7, 2) leave map[7] =
        /// {1, 2}, and repeating (7, 1) changes nothing.
        /// </summary>
        internal void addOneToMany<T>(Dictionary<int, HashSet<T>> map, int nodeId, T value)
        {
            HashSet<T> set;
            FSharpOption<HashSet<T>> option;
            HashSet<T> hashSet = null;
            FSharpOption<HashSet<T>> fsharpOption;
            if (((IDictionary<int, HashSet<T>>)map).TryGetValue(nodeId, out hashSet))
                fsharpOption = FSharpOption<HashSet<T>>.Some(hashSet);
            else
                fsharpOption = null;
            option = fsharpOption;
            if (option is null)
            {
                hashSet = new HashSet<T>();
                ((IDictionary<int, HashSet<T>>)map)[nodeId] = hashSet;
                set = hashSet;
            }
            else
                set = option.Value;

            var flag = set.Add(value);
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ProceduralGraphWriter : ICodeGraphWriter
    {
        /// <summary>
        /// The generator can be shared; the atomic increment hands each node a distinct id even
        /// when several writers draw from it at once.
        /// </summary>
        internal NodeIdGenerator nodeIds;

        /// <summary>
        /// Holds the id of the open node from StartWriteNode to StopWriteNode; WriteProperty and
        /// StopWriteNode read .Value, which needs a node to be open.
        /// </summary>
        internal FSharpValueOption<int> currentNodeId;

        internal ProceduralModelBuilder builder;

        public static ICodeGraphWriter New(NodeIdGenerator nodeIds)
        {
            return new ProceduralGraphWriter(nodeIds);
        }

        void ICodeGraphWriter.StartWriteNode(NodeLabel label)
        {
            // The first id handed out is the generator's nextId plus one.
            var nodeId = Interlocked.Increment(ref this.nodeIds.nextId);
            this.currentNodeId = FSharpValueOption<int>.NewValueSome(nodeId);
            this.builder.labels.Add(nodeId, this.asProcedural(label));
        }

        void ICodeGraphWriter.StartWriteEdge(int sourceId, EdgeLabel label, int targetId)
        {
            // Containment labels are checked first, so a label in both sets is recorded only as
            // parent and child.
            if (SemanticMeta.containsSubtypeEdgeLabels.Contains(label))
                this.builder.AddParentChild(sourceId, targetId);
            else if (SemanticMeta.proceduralFlowSubtypeEdgeLabels.Contains(label))
                this.builder.AddFlow(sourceId, targetId);
            // Checked on its own, so an annotation edge is recorded even if its label is also in
            // one of the sets above.
            if (label == EdgeLabel.Annotation)
                this.builder.AddAnnotation(sourceId, targetId);
        }

        void ICodeGraphWriter.StopWriteEdge()
        {
        }

        int ICodeGraphWriter.StopWriteNode()
        {
            // Returns the closed node's id and clears the current id, so a later property write
            // without a new StartWriteNode does not reach this node.
            var value = this.currentNodeId.Value;
            this.currentNodeId = FSharpValueOption<int>.ValueNone;
            return value;
        }

        /// <summary>
        /// LocalKey must carry an int and Name a string, or the cast throws InvalidCastException.
        /// Other property names are ignored. A second LocalKey or Name for the same node throws
        /// ArgumentException from Dictionary.Add.
        /// </summary>
        void ICodeGraphWriter.WriteProperty(NodePropertyName name, object value)
        {
            switch (name)
            {
                case NodePropertyName.LocalKey:
                {
                    var index = (int)value;
                    this.builder.positions.Add(this.currentNodeId.Value, index);
                    return;
                }
                case NodePropertyName.Name:
                {
                    var nameValue = (string)value;
                    this.builder.names.Add(this.currentNodeId.Value, nameValue);
                    return;
                }
            }
        }

        /// <summary>
        /// Edge properties, StopWriteEdge and Flush do nothing, because edges are stored as soon as
        /// StartWriteEdge sees them.
        /// </summary>
        void ICodeGraphWriter.WriteProperty(EdgePropertyName name, object value)
        {
        }

        void ICodeGraphWriter.Flush()
        {
        }

        /// <summary>
        /// A direct cast that carries the label's value over unchanged as a ProceduralNodeLabel.
        /// </summary>
        internal ProceduralNodeLabel asProcedural(NodeLabel nodeLabel)
        {
            return (ProceduralNodeLabel)nodeLabel;
        }
    }
}
