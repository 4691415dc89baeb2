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
            var impl = this;
            if (impl is not null)
            {
                if (!(obj is null))
                {
                    var commitId = impl.commitIdValue;
                    var otherCommitId = obj.commitIdValue;
                    return (commitId > otherCommitId ? 1 : 0) - (commitId < otherCommitId ? 1 : 0);
                }

                return 1;
            }

            return !(obj is null) ? -1 : 0;
        }

        public int CompareTo(object obj)
        {
            var impl = this;
            return impl.CompareTo((ProceduralModelBuilderOptions)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var proceduralModelBuilderOptions2 = (ProceduralModelBuilderOptions)obj;
            var proceduralModelBuilderOptions3 = this;
            if (proceduralModelBuilderOptions3 is not null)
            {
                if ((ProceduralModelBuilderOptions)obj is not null)
                {
                    var commitId = proceduralModelBuilderOptions3.commitIdValue;
                    var otherCommitId = proceduralModelBuilderOptions2.commitIdValue;
                    return (commitId > otherCommitId ? 1 : 0) - (commitId < otherCommitId ? 1 : 0);
                }

                return 1;
            }

            return (ProceduralModelBuilderOptions)obj is null ? 0 : -1;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            var proceduralModelBuilderOptions = this;
            if (proceduralModelBuilderOptions is not null)
            {
                var num = 0;
                num = -1640531527 + (proceduralModelBuilderOptions.commitIdValue + ((num << 6) + (num >> 2)));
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
            var proceduralModelBuilderOptions = this;
            return proceduralModelBuilderOptions is not null ? !(obj is null) && proceduralModelBuilderOptions.commitIdValue == obj.commitIdValue : obj is null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var curOption = this;
            var optionValue = obj as ProceduralModelBuilderOptions;
            return optionValue is not null && curOption.Equals(optionValue, comp);
        }

        public bool Equals(ProceduralModelBuilderOptions obj)
        {
            var proceduralModelBuilderOptions = this;
            return proceduralModelBuilderOptions is not null ? !(obj is null) && proceduralModelBuilderOptions.commitIdValue == obj.commitIdValue : obj is null;
        }

        public sealed override bool Equals(object obj)
        {
            var curOption = this;
            var optionValue = obj as ProceduralModelBuilderOptions;
            return optionValue is not null && ((IEquatable<ProceduralModelBuilderOptions>)curOption).Equals(optionValue);
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Sealed]
    public sealed partial class ProceduralModelBuilder
    {
        internal ProceduralModelBuilderOptions options;

        internal Dictionary<int, Guid> moduleIds;

        internal Dictionary<int, int> objectSymbols;

        internal Dictionary<int, int> parents;

        internal Dictionary<int, HashSet<int>> children;

        internal Dictionary<int, HashSet<int>> flowIn;

        internal Dictionary<int, HashSet<int>> flowOut;

        internal Dictionary<int, int> positions;

        internal Dictionary<int, string> names;

        internal Dictionary<int, HashSet<int>> annotations;

        internal Dictionary<int, MethodKind> methodKinds;

        internal Dictionary<int, ProceduralNodeLabel> labels;

        internal HashSet<int> modulesIndex;

        internal HashSet<int> alObjectsIndex;

        internal HashSet<int> declarationsIndex;

        internal HashSet<int> proceduresIndex;

        internal HashSet<int> triggersIndex;

        internal HashSet<int> userActionsIndex;

        internal HashSet<int> rimdsIndex;

        public void Add(ProceduralAtom atom)
        {
            var thisModel = this;
            switch (atom.Tag)
            {
                case 0:
                {
                    var moduleIdData = (ProceduralAtom.ModuleId)atom;
                    thisModel.moduleIds.Add(moduleIdData.item1, moduleIdData.item2);
                    return;
                }
                case 1:
                {
                    var objectSymbolData = (ProceduralAtom.ObjectSymbol)atom;
                    var symbol = objectSymbolData.item2;
                    var nodeId = objectSymbolData.item1;
                    thisModel.objectSymbols.Add(nodeId, symbol);
                    var flag = thisModel.alObjectsIndex.Add(nodeId);
                    return;
                }
                case 2:
                {
                    var parentData = (ProceduralAtom.Parent)atom;
                    thisModel.parents.Add(parentData.item1, parentData.item2);
                    return;
                }
                case 3:
                {
                    var childData = (ProceduralAtom.Child)atom;
                    var childId = childData.item1;
                    var nodeId = childData.item2;
                    var map = thisModel.children;
                    thisModel.addOneToMany(map, childId, nodeId);
                    return;
                }
                case 4:
                {
                    var flowInData = (ProceduralAtom.FlowIn)atom;
                    var flowId = flowInData.item2;
                    var nodeId = flowInData.item1;
                    var map = thisModel.flowIn;
                    thisModel.addOneToMany(map, nodeId, flowId);
                    return;
                }
                case 5:
                {
                    var flowOutData = (ProceduralAtom.FlowOut)atom;
                    var flowId = flowOutData.item2;
                    var nodeId = flowOutData.item1;
                    var map = thisModel.flowOut;
                    thisModel.addOneToMany(map, nodeId, flowId);
                    return;
                }
                case 6:
                {
                    var positionData = (ProceduralAtom.Position)atom;
                    thisModel.positions.Add(positionData.item1, positionData.item2);
                    return;
                }
                case 7:
                {
                    var nameData = (ProceduralAtom.Name)atom;
                    thisModel.names.Add(nameData.item1, nameData.item2);
                    return;
                }
                case 8:
                {
                    var methodKindData = (ProceduralAtom.MethodKind)atom;
                    thisModel.methodKinds.Add(methodKindData.item1, methodKindData.item2);
                    return;
                }
                case 9:
                    return;
                case 10:
                {
                    var labelData = (ProceduralAtom.Label)atom;
                    var nodeId = labelData.item1;
                    var nodeLabel = labelData.item2;
                    var kind = ProceduralNodeKindExtensions.ToNodeKind(nodeLabel);
                    if (kind.IsNone)
                        return;
                    var item = kind.Value;
                    switch (item.Tag)
                    {
                        case 0:
                        {
                            var flag = thisModel.modulesIndex.Add(nodeId);
                            return;
                        }
                        case 1:
                        {
                            var flag = thisModel.alObjectsIndex.Add(nodeId);
                            return;
                        }
                        case 2:
                        {
                            var flag = thisModel.proceduresIndex.Add(nodeId);
                            return;
                        }
                        case 3:
                        {
                            var flag = thisModel.triggersIndex.Add(nodeId);
                            return;
                        }
                        case 4:
                        {
                            var flag = thisModel.declarationsIndex.Add(nodeId);
                            return;
                        }
                        case 5:
                            return;
                        case 6:
                        {
                            var flag = thisModel.rimdsIndex.Add(nodeId);
                            return;
                        }
                        case 7:
                        {
                            var flag = thisModel.userActionsIndex.Add(nodeId);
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

        public static FSharpMailboxProcessor<ProceduralAtom> BuildThreadSafeAsync(
            ProceduralModelBuilderOptions options,
            [OptionalArgument]
            FSharpOption<CancellationToken> cancellationToken)
        {
            return FSharpMailboxProcessor<ProceduralAtom>.Start(
                new DispatchSupport.ProceduralModelOperations.MailboxProcessorFactory(options),
                cancellationToken);
        }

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
        internal NodeIdGenerator nodeIds;

        internal FSharpValueOption<int> currentNodeId;

        internal ProceduralModelBuilder builder;

        public static ICodeGraphWriter New(NodeIdGenerator nodeIds)
        {
            return new ProceduralGraphWriter(nodeIds);
        }

        void ICodeGraphWriter.StartWriteNode(NodeLabel label)
        {
            var obj = this;
            var nodeId = Interlocked.Increment(ref obj.nodeIds.nextId);
            obj.currentNodeId = FSharpValueOption<int>.NewValueSome(nodeId);
            var builder = obj.builder;
            builder.labels.Add(nodeId, obj.asProcedural(label));
        }

        void ICodeGraphWriter.StartWriteEdge(int sourceId, EdgeLabel label, int targetId)
        {
            var builder = this.builder;
            if (SemanticMeta.containsSubtypeEdgeLabels.Contains(label))
                builder.AddParentChild(sourceId, targetId);
            else if (SemanticMeta.proceduralFlowSubtypeEdgeLabels.Contains(label))
                builder.AddFlow(sourceId, targetId);
            if (label == EdgeLabel.Annotation)
                builder.AddAnnotation(sourceId, targetId);
        }

        void ICodeGraphWriter.StopWriteEdge()
        {
        }

        int ICodeGraphWriter.StopWriteNode()
        {
            var obj = this;
            var value = obj.currentNodeId.Value;
            obj.currentNodeId = FSharpValueOption<int>.ValueNone;
            return value;
        }

        void ICodeGraphWriter.WriteProperty(NodePropertyName name, object value)
        {
            var obj = this;
            switch (name)
            {
                case NodePropertyName.LocalKey:
                {
                    var index = (int)value;
                    var builder = obj.builder;
                    builder.positions.Add(obj.currentNodeId.Value, index);
                    return;
                }
                case NodePropertyName.Name:
                {
                    var nameValue = (string)value;
                    var builder = obj.builder;
                    builder.names.Add(obj.currentNodeId.Value, nameValue);
                    return;
                }
            }
        }

        void ICodeGraphWriter.WriteProperty(EdgePropertyName name, object value)
        {
        }

        void ICodeGraphWriter.Flush()
        {
        }

        internal ProceduralNodeLabel asProcedural(NodeLabel nodeLabel)
        {
            return (ProceduralNodeLabel)nodeLabel;
        }
    }
}
