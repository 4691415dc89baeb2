/*
 * Collects the nodes and edges of a procedural graph in mutable maps and sets, then freezes them
 * into a ProceduralModel. Add methods can be called in any order, and each edge is kept in both
 * directions. Build turns each label into a Label atom, sizes a label array by the highest node id
 * seen and fills it, then copies every collection into its frozen form. ProceduralGraphWriter owns
 * one builder, created with commit id 0, and fills it as it writes.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using DispatchSupport;
using Microsoft.FSharp.Core;

namespace Vallavan.Graph.Procedural
{
    public sealed partial class ProceduralModelBuilder
    {
        /// <summary>
        /// Every map and index starts empty; the options are kept only so that Build can pass their
        /// CommitId to the model.
        /// </summary>
        public ProceduralModelBuilder(ProceduralModelBuilderOptions options)
        {
            this.options = options;
            this.moduleIds = new Dictionary<int, Guid>();
            this.objectSymbols = new Dictionary<int, int>();
            this.parents = new Dictionary<int, int>();
            this.children = new Dictionary<int, HashSet<int>>();
            this.flowIn = new Dictionary<int, HashSet<int>>();
            this.flowOut = new Dictionary<int, HashSet<int>>();
            this.positions = new Dictionary<int, int>();
            this.names = new Dictionary<int, string>();
            this.annotations = new Dictionary<int, HashSet<int>>();
            this.methodKinds = new Dictionary<int, MethodKind>();
            this.labels = new Dictionary<int, ProceduralNodeLabel>();
            this.modulesIndex = new HashSet<int>();
            this.alObjectsIndex = new HashSet<int>();
            this.declarationsIndex = new HashSet<int>();
            this.proceduresIndex = new HashSet<int>();
            this.triggersIndex = new HashSet<int>();
            this.userActionsIndex = new HashSet<int>();
            this.rimdsIndex = new HashSet<int>();
        }

        /// A containment edge: the child's parent, and one more child of the parent.
        public void AddParentChild(int parentId, int childId)
        {
            // A later edge for the same child replaces its recorded parent, while the child is
            // still added to the new parent's set of children.
            this.parents[childId] = parentId;
            this.addOneToMany(this.children, parentId, childId);
        }

        /// A flow edge: out of the source, into the target.
        public void AddFlow(int sourceId, int targetId)
        {
            // The edge is stored under both ends, so a node's successors and its predecessors are
            // each a single lookup.
            this.addOneToMany(this.flowOut, sourceId, targetId);
            this.addOneToMany(this.flowIn, targetId, sourceId);
        }

        public void AddAnnotation(int nodeId, int annotationId)
        {
            this.addOneToMany(this.annotations, nodeId, annotationId);
        }

        /// The model of what was added; the labels of the nodes are indexed by their kind as Label atoms are.
        public ProceduralModel Build()
        {
            // The Label atoms are added before the model is assembled, so they go through the same
            // Add path as any other atom.
            foreach (var entry in this.labels)
                this.Add(ProceduralAtom.NewLabel(entry.Key, entry.Value));

            // Any id that appears as a label key, as a parent or child, as a flow end, as a module
            // or object, or in a kind index counts toward the size of the label array.
            var nodeIds = this.labels.Keys.Concat(this.parents.Keys).Concat(this.parents.Values)
                .Concat(this.flowIn.Keys).Concat(this.flowOut.Keys).Concat(this.moduleIds.Keys).Concat(this.objectSymbols.Keys)
                .Concat(this.modulesIndex).Concat(this.alObjectsIndex).Concat(this.declarationsIndex).Concat(this.proceduresIndex)
                .Concat(this.triggersIndex).Concat(this.userActionsIndex).Concat(this.rimdsIndex);
            // With no ids at all, DefaultIfEmpty gives 0 and the array has length 1. If the
            // highest id is 7, the array has length 8 and is indexed directly by node id.
            var labelArray = new ProceduralNodeLabel[nodeIds.DefaultIfEmpty(0).Max() + 1];
            // Only labelled nodes get a slot written; every other slot keeps the enum's default
            // value.
            foreach (var entry in this.labels)
                labelArray[ProceduralModelOperations.LabelKeySelector.Instance.Invoke(entry)] =
                    ProceduralModelOperations.LabelValueSelector.Instance.Invoke(entry);

            // The frozen collections are copies, so adding to the builder after Build does not
            // change a model that has already been returned.
            return new ProceduralModel(
                this.moduleIds.ToFrozenDictionary(),
                this.objectSymbols.ToFrozenDictionary(),
                this.parents.ToFrozenDictionary(),
                this.children.ToFrozenDictionary(ProceduralModelOperations.HashSetKeyOne.Invoke, ProceduralModelOperations.FrozenSetOne.Invoke),
                this.flowIn.ToFrozenDictionary(ProceduralModelOperations.HashSetKeyTwo.Invoke, ProceduralModelOperations.FrozenSetTwo.Invoke),
                this.flowOut.ToFrozenDictionary(ProceduralModelOperations.HashSetKeyThree.Invoke, ProceduralModelOperations.FrozenSetThree.Invoke),
                this.positions.ToFrozenDictionary(),
                this.names.ToFrozenDictionary(),
                this.methodKinds.ToFrozenDictionary(),
                ImmutableArray.Create(labelArray),
                this.options.CommitId,
                this.modulesIndex.ToFrozenSet(),
                this.alObjectsIndex.ToFrozenSet(),
                this.declarationsIndex.ToFrozenSet(),
                this.proceduresIndex.ToFrozenSet(),
                this.triggersIndex.ToFrozenSet(),
                this.userActionsIndex.ToFrozenSet(),
                this.rimdsIndex.ToFrozenSet());
        }
    }

    public partial class ProceduralGraphWriter
    {
        /// A writer that builds the procedural model of what is written (`builder.Build()`).
        public ProceduralGraphWriter(NodeIdGenerator nodeIds)
        {
            // No node is current until writing starts; the builder's model comes from its Build.
            this.nodeIds = nodeIds;
            this.currentNodeId = FSharpValueOption<int>.ValueNone;
            this.builder = new ProceduralModelBuilder(new ProceduralModelBuilderOptions(0));
        }
    }
}
