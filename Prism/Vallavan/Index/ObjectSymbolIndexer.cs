/*
 * Builds search-index results for object syntax elements, mostly in two calls. Each factory holds
 * the indexer options. Its five-argument Invoke captures a container level, a name, accumulators
 * and related parts into a function object. That function's Invoke then takes an array of
 * positions and returns a sequence of ObjectIndexSearchResult values. Field entries skip the
 * second call, because their factory takes the positions directly. The key, field, field-group and
 * report-column paths each yield exactly one result node tagged with Some(options.context), while
 * report columns and positions enumerate through sequence classes whose State field drives the
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Vallavan.Folder;
using Vallavan.Syntax;

namespace Vallavan.Index
{
    public static partial class ObjectSymbolIndexer
    {
        internal sealed partial class PositionIndexSequence : GeneratedSequenceBase<ObjectIndexSearchResult<SymbolContext>>
        {
            /// <summary>
            /// Every branch returns false, so for any value of State this sequence reports that
            /// closing it needs no extra cleanup; the switch only separates state 1, state 2 and
            /// the rest without changing the answer.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (State)
                    {
                        default:
                            return false;

                        case 1:
                            return false;

                        case 2:
                            break;
                    }
                    return false;
                }
            }

            [DebuggerNonUserCode]
            public override ObjectIndexSearchResult<SymbolContext> LastGenerated
            {
                // A fresh copy starts with current set to null, so this reads null until the
                // generator has produced its first element.
                get { return current; }
            }

            [DebuggerNonUserCode]
            public override IEnumerator<ObjectIndexSearchResult<SymbolContext>> GetFreshEnumerator()
            {
                // Builds a new sequence from the same captured inputs with State 0 and no current
                // element, so each enumeration starts from the beginning and shares no progress
                // with this instance.
                return new PositionIndexSequence(options, ItemName, tref, rdieacc, pacc, Positions, 0, null);
            }
        }

        [Serializable]
        internal sealed class PositionIndexFactory : OptimizedClosures.FSharpFunc<ContainerLevel, Vallavan.Syntax.Identifier, ObjectReference, Folded<ReportDataItemElement, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>>
        {
            /// <summary>
            /// Options handed unchanged to every PositionIndexFunction this factory creates.
            /// </summary>
            public ObjectSymbolIndexer.Options options;

            [DebuggerNonUserCode]
            internal PositionIndexFactory(ObjectSymbolIndexer.Options options)
            {
                this.options = options;
            }

            /// <summary>
            /// First stage: captures the five syntax parts together with this factory so the
            /// positions can be supplied in a later call; nothing is computed here beyond the
            /// allocation.
            /// </summary>
            [DebuggerNonUserCode]
            public override FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> Invoke(ContainerLevel ctx, Vallavan.Syntax.Identifier itemName, ObjectReference tref, Folded<ReportDataItemElement, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> rdieacc, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc)
            {
                return new PositionIndexFunction(options, this, ctx, itemName, tref, rdieacc, pacc);
            }
        }

        [Serializable]
        internal sealed class PositionIndexFunction : FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>
        {
            public ObjectSymbolIndexer.Options options;

            /// <summary>
            /// Invoke reads options through this reference rather than the options field;
            /// PositionIndexFactory.Invoke passes its own options to both, so they agree as long as
            /// neither public field is reassigned.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public PositionIndexFactory Parent;

            public ContainerLevel ctx;

            public Vallavan.Syntax.Identifier ItemName;

            public ObjectReference tref;

            /// <summary>
            /// Accumulator for report data item elements, passed through to the sequence as it was
            /// captured.
            /// </summary>
            public Folded<ReportDataItemElement, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> rdieacc;

            public Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc;

            [DebuggerNonUserCode]
            internal PositionIndexFunction(ObjectSymbolIndexer.Options options, PositionIndexFactory parent, ContainerLevel ctx, Vallavan.Syntax.Identifier itemName, ObjectReference tref, Folded<ReportDataItemElement, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> rdieacc, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc)
            {
                this.options = options;
                this.Parent = parent;
                this.ctx = ctx;
                this.ItemName = itemName;
                this.tref = tref;
                this.rdieacc = rdieacc;
                this.pacc = pacc;
            }

            /// <summary>
            /// Second stage: each call returns a new lazy sequence over p, starting at State 0 with
            /// no current value, so calling it twice gives two independent enumerations.
            /// </summary>
            public override IEnumerable<ObjectIndexSearchResult<SymbolContext>> Invoke(ImmutableArray<Vallavan.Syntax.Position> p)
            {
                return new PositionIndexSequence(Parent.options, ItemName, tref, rdieacc, pacc, p, 0, null);
            }
        }

        [CompilationMapping(SourceConstructFlags.Closure)]
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        internal sealed class ReportColumnIndexSequence : GeneratedSequenceBase<ObjectIndexSearchResult<SymbolContext>>
        {
            public ObjectSymbolIndexer.Options options;

            /// <summary>
            /// Column name placed into the single result node.
            /// </summary>
            public Vallavan.Syntax.Identifier ColumnName;

            /// <summary>
            /// Only its Source is read, and that becomes the expression part of the report column
            /// node.
            /// </summary>
            public Folded<Expression, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> eacc;

            /// <summary>
            /// Position stored in the node; it comes from the factory call, not from the position
            /// array given to the function.
            /// </summary>
            public Vallavan.Syntax.Position SourcePosition;

            /// <summary>
            /// Generator step: 0 means not started, 1 means the only element has been produced, and
            /// 2 means finished or closed.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int State;

            /// <summary>
            /// Element exposed through LastGenerated; it is set to the node on the first step and
            /// cleared to null when the sequence ends.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ObjectIndexSearchResult<SymbolContext> current;

            public ReportColumnIndexSequence(ObjectSymbolIndexer.Options options, Vallavan.Syntax.Identifier columnName, Folded<Expression, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> eacc, Vallavan.Syntax.Position sourcePosition, int state, ObjectIndexSearchResult<SymbolContext> current)
            {
                this.options = options;
                this.ColumnName = columnName;
                this.eacc = eacc;
                this.SourcePosition = sourcePosition;
                this.State = state;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 when an element is ready in current and 0 when the sequence is done, and
            /// it never assigns next. Trace: with State 0, num - 1 is -1, so control falls to
            /// default, builds the node, moves to 1 and returns 1. With State 1 it hits case 0,
            /// breaks, moves to 2, clears current and returns 0. Any later call with State 2 hits
            /// case 1 and ends the same way.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<ObjectIndexSearchResult<SymbolContext>> next)
            {
                int num = State;
                switch (num - 1)
                {
                    default:
                        State = 1;
                        // The node carries the options context, the column name, an empty property
                        // list, the expression source and the captured source position.
                        current = ObjectIndexSearchResult<SymbolContext>.NewReportColumnIndex(new ReportColumnIndexNode<SymbolContext>(FSharpOption<SymbolContext>.Some(options.context), ColumnName, FSharpList<PropertyIndexNode<SymbolContext>>.Empty, eacc.Source, SourcePosition));
                        return 1;

                    case 0:
                        break;

                    case 1:
                        break;
                }
                // Shared end path: because State becomes 2 before returning, repeated calls keep
                // returning 0 without rebuilding the node.
                State = 2;
                current = null;
                return 0;
            }

            /// <summary>
            /// Jumps straight to the finished state, so a later GenerateNext returns 0 without
            /// producing the node.
            /// </summary>
            public override void Close()
            {
                State = 2;
            }

            /// <summary>
            /// Returns false in every state, including 1 where the element has already been
            /// produced, so closing never triggers extra cleanup.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (State)
                    {
                        default:
                            return false;

                        case 0:
                        case 2:
                            return false;

                        case 1:
                            break;
                    }
                    return false;
                }
            }

            [DebuggerNonUserCode]
            public override ObjectIndexSearchResult<SymbolContext> LastGenerated
            {
                get { return current; }
            }

            [DebuggerNonUserCode]
            public override IEnumerator<ObjectIndexSearchResult<SymbolContext>> GetFreshEnumerator()
            {
                // Restarts from State 0 with current null using the same captured inputs, so every
                // enumeration produces the node again.
                return new ReportColumnIndexSequence(options, ColumnName, eacc, SourcePosition, 0, null);
            }
        }

        [Serializable]
        internal sealed class ReportColumnIndexFactory : OptimizedClosures.FSharpFunc<ContainerLevel, Vallavan.Syntax.Identifier, Folded<Expression, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, Vallavan.Syntax.Position, FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>>
        {
            /// <summary>
            /// Options copied into each ReportColumnIndexFunction this factory creates.
            /// </summary>
            public ObjectSymbolIndexer.Options options;

            [DebuggerNonUserCode]
            internal ReportColumnIndexFactory(ObjectSymbolIndexer.Options options)
            {
                this.options = options;
            }

            /// <summary>
            /// Captures the column name, the expression and property accumulators, and the single
            /// source position p for the second stage.
            /// </summary>
            [DebuggerNonUserCode]
            public override FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> Invoke(ContainerLevel ctx, Vallavan.Syntax.Identifier columnName, Folded<Expression, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> eacc, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc, Vallavan.Syntax.Position p)
            {
                return new ReportColumnIndexFunction(options, this, ctx, columnName, eacc, pacc, p);
            }
        }

        [Serializable]
        internal sealed class ReportColumnIndexFunction : FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>
        {
            public ObjectSymbolIndexer.Options options;

            /// <summary>
            /// Invoke takes options from here; the factory passed the same options to the options
            /// field as well.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ReportColumnIndexFactory Parent;

            public ContainerLevel ctx;

            public Vallavan.Syntax.Identifier ColumnName;

            public Folded<Expression, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> eacc;

            public Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc;

            public Vallavan.Syntax.Position SourcePosition;

            [DebuggerNonUserCode]
            internal ReportColumnIndexFunction(ObjectSymbolIndexer.Options options, ReportColumnIndexFactory parent, ContainerLevel ctx, Vallavan.Syntax.Identifier columnName, Folded<Expression, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> eacc, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc, Vallavan.Syntax.Position sourcePosition)
            {
                this.options = options;
                this.Parent = parent;
                this.ctx = ctx;
                this.ColumnName = columnName;
                this.eacc = eacc;
                this.pacc = pacc;
                this.SourcePosition = sourcePosition;
            }

            /// <summary>
            /// Returns a new one-element sequence; pos is not passed on, so the node's position is
            /// always the SourcePosition captured in the first stage.
            /// </summary>
            public override IEnumerable<ObjectIndexSearchResult<SymbolContext>> Invoke(ImmutableArray<Vallavan.Syntax.Position> pos)
            {
                return new ReportColumnIndexSequence(Parent.options, ColumnName, eacc, SourcePosition, 0, null);
            }
        }

        /// <summary>
        /// Stages key entries; its bool argument becomes the enabled flag of the resulting key
        /// node.
        /// </summary>
        [Serializable]
        internal sealed class KeyIndexFactory : OptimizedClosures.FSharpFunc<ContainerLevel, bool, Vallavan.Syntax.Identifier, Folded<FSharpList<Vallavan.Syntax.Identifier>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>>
        {
            public ObjectSymbolIndexer.Options options;

            [DebuggerNonUserCode]
            internal KeyIndexFactory(ObjectSymbolIndexer.Options options)
            {
                this.options = options;
            }

            /// <summary>
            /// Captures the key identifier, its enabled flag and the field-list accumulator for the
            /// second stage.
            /// </summary>
            [DebuggerNonUserCode]
            public override FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> Invoke(ContainerLevel ctx, bool enabled, Vallavan.Syntax.Identifier id, Folded<FSharpList<Vallavan.Syntax.Identifier>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> fieldsacc, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc)
            {
                return new KeyIndexFunction(options, this, ctx, enabled, id, fieldsacc, pacc);
            }
        }

        [Serializable]
        internal sealed class KeyIndexFunction : FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>
        {
            public ObjectSymbolIndexer.Options options;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public KeyIndexFactory Parent;

            public ContainerLevel ctx;

            /// <summary>
            /// Copied unchanged into the key node.
            /// </summary>
            public bool enabled;

            public Vallavan.Syntax.Identifier id;

            /// <summary>
            /// Only Source is read; it supplies the list of field identifiers that make up the key.
            /// </summary>
            public Folded<FSharpList<Vallavan.Syntax.Identifier>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> fieldsacc;

            public Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc;

            [DebuggerNonUserCode]
            internal KeyIndexFunction(ObjectSymbolIndexer.Options options, KeyIndexFactory parent, ContainerLevel ctx, bool enabled, Vallavan.Syntax.Identifier id, Folded<FSharpList<Vallavan.Syntax.Identifier>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> fieldsacc, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc)
            {
                this.options = options;
                this.Parent = parent;
                this.ctx = ctx;
                this.enabled = enabled;
                this.id = id;
                this.fieldsacc = fieldsacc;
                this.pacc = pacc;
            }

            /// <summary>
            /// Builds the result eagerly as a one-element sequence, unlike the lazy report-column
            /// path. The node gets the options context, id, the fields source, an empty property
            /// list, null in the next slot and the enabled flag. The position array is not
            /// consulted.
            /// </summary>
            public override IEnumerable<ObjectIndexSearchResult<SymbolContext>> Invoke(ImmutableArray<Vallavan.Syntax.Position> p)
            {
                return SeqModule.Singleton<ObjectIndexSearchResult<SymbolContext>>(ObjectIndexSearchResult<SymbolContext>.NewKeyIndex(new KeyIndexNode<SymbolContext>(FSharpOption<SymbolContext>.Some(Parent.options.context), id, fieldsacc.Source, FSharpList<PropertyIndexNode<SymbolContext>>.Empty, null, enabled)));
            }
        }

        /// <summary>
        /// Unlike the other factories, this one takes the positions as its fifth argument and
        /// returns the result sequence directly, with no second-stage function.
        /// </summary>
        [Serializable]
        internal sealed class FieldIndexFactory : OptimizedClosures.FSharpFunc<ContainerLevel, Tuple<int, bool, Vallavan.Syntax.Identifier, TypeDefinition>, Folded<TypeDefinition, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>
        {
            public ObjectSymbolIndexer.Options options;

            [DebuggerNonUserCode]
            internal FieldIndexFactory(ObjectSymbolIndexer.Options options)
            {
                this.options = options;
            }

            /// <summary>
            /// Tuple parts are read by position: Item1 is the field number, Item2 the enabled flag
            /// and Item3 the name. The field's type node is built from the folded tdacc.
            /// </summary>
            public override IEnumerable<ObjectIndexSearchResult<SymbolContext>> Invoke(ContainerLevel ctx, Tuple<int, bool, Vallavan.Syntax.Identifier, TypeDefinition> field, Folded<TypeDefinition, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> tdacc, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc, ImmutableArray<Vallavan.Syntax.Position> p)
            {
                Vallavan.Syntax.Identifier fieldName = field.Item3;
                int fieldNo = field.Item1;
                bool enabled = field.Item2;
                // Folds the accumulated type result into one type-definition node, which is used
                // as is unless the option override below applies.
                TypeDefinitionIndexNode<SymbolContext> typeDefinitionIndexNode = ObjectSymbolIndexer.FoldedTypeDefinition(tdacc.Result);
                // Only properties named ObsoleteState are attached to the field node; other
                // properties in pacc are not included in it.
                FSharpList<PropertyIndexNode<SymbolContext>> propIndexNode = ObjectSymbolIndexer.FoldedPropertiesNamed("ObsoleteState").Invoke(pacc.Result);
                TypeDefinitionIndexNode<SymbolContext> tdin = typeDefinitionIndexNode;
                // Option types get their value list replaced. For example, a TypeOption with
                // positions P plus an OptionMembers property of kind OptionValuesProperty holding
                // values V becomes TypeOption(V, P), keeping the original positions. If either
                // type test fails, tdin stays the folded node.
                if (typeDefinitionIndexNode.td is TypeDefinition.TypeOption typeOption)
                {
                    ImmutableArray<Vallavan.Syntax.Position> optionPositions = typeOption.Item2;
                    // TryHead takes the first matching property, so if several OptionMembers
                    // properties exist, only the first is used. With no match the result is None,
                    // which F# represents as null, hence the null check.
                    FSharpOption<PropertyIndexNode<SymbolContext>> optionMembers = ListModule.TryHead<PropertyIndexNode<SymbolContext>>(ObjectSymbolIndexer.FoldedPropertiesNamed("OptionMembers").Invoke(pacc.Result));
                    if (optionMembers != null && optionMembers.Value.node is Vallavan.Syntax.Property.OptionValuesProperty optionValuesProperty)
                    {
                        FSharpList<FSharpOption<Vallavan.Syntax.Identifier>> optionValues = optionValuesProperty.Item.Item2;
                        TypeDefinition node = TypeDefinition.NewTypeOption(optionValues, optionPositions);
                        // The replacement node carries the options context and an empty child
                        // list, so it does not take over the children of the folded node.
                        tdin = new TypeDefinitionIndexNode<SymbolContext>(FSharpOption<SymbolContext>.Some(options.context), node, FSharpList<TypeDefinitionIndexNode<SymbolContext>>.Empty);
                    }
                }
                // The field node gets an empty trigger list and null in the slot after it, plus
                // the enabled flag and field number unpacked from the tuple.
                return SeqModule.Singleton<ObjectIndexSearchResult<SymbolContext>>(ObjectIndexSearchResult<SymbolContext>.NewFieldIndex(new FieldIndexNode<SymbolContext>(FSharpOption<SymbolContext>.Some(options.context), fieldName, tdin, propIndexNode, FSharpList<TriggerIndexNode<SymbolContext>>.Empty, null, enabled, fieldNo)));
            }
        }

        /// <summary>
        /// Stages field groups the same way as keys, with an optional ordinal in place of the
        /// enabled flag.
        /// </summary>
        [Serializable]
        internal sealed class FieldGroupIndexFactory : OptimizedClosures.FSharpFunc<ContainerLevel, FSharpOption<int>, Vallavan.Syntax.Identifier, Folded<FSharpList<Vallavan.Syntax.Identifier>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>, FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>>
        {
            public ObjectSymbolIndexer.Options options;

            [DebuggerNonUserCode]
            internal FieldGroupIndexFactory(ObjectSymbolIndexer.Options options)
            {
                this.options = options;
            }

            /// <summary>
            /// Captures the group identifier, optional ordinal and the field-list accumulator for
            /// the second stage.
            /// </summary>
            [DebuggerNonUserCode]
            public override FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> Invoke(ContainerLevel ctx, FSharpOption<int> ordinal, Vallavan.Syntax.Identifier id, Folded<FSharpList<Vallavan.Syntax.Identifier>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> fieldsacc, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc)
            {
                return new FieldGroupIndexFunction(options, this, ctx, ordinal, id, fieldsacc, pacc);
            }
        }

        [Serializable]
        internal sealed class FieldGroupIndexFunction : FSharpFunc<ImmutableArray<Vallavan.Syntax.Position>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>>
        {
            public ObjectSymbolIndexer.Options options;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FieldGroupIndexFactory Parent;

            public ContainerLevel ctx;

            /// <summary>
            /// Optional ordinal from the first stage; None is represented as null.
            /// </summary>
            public FSharpOption<int> Ordinal;

            public Vallavan.Syntax.Identifier id;

            public Folded<FSharpList<Vallavan.Syntax.Identifier>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> fieldsacc;

            public Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc;

            [DebuggerNonUserCode]
            internal FieldGroupIndexFunction(ObjectSymbolIndexer.Options options, FieldGroupIndexFactory parent, ContainerLevel ctx, FSharpOption<int> ordinal, Vallavan.Syntax.Identifier id, Folded<FSharpList<Vallavan.Syntax.Identifier>, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> fieldsacc, Folded<Vallavan.Syntax.Property, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> pacc)
            {
                this.options = options;
                this.Parent = parent;
                this.ctx = ctx;
                this.Ordinal = ordinal;
                this.id = id;
                this.fieldsacc = fieldsacc;
                this.pacc = pacc;
            }

            /// <summary>
            /// Returns a one-element sequence whose node has the options context, id, the fields
            /// source and an empty property list, regardless of the positions passed in p.
            /// </summary>
            public override IEnumerable<ObjectIndexSearchResult<SymbolContext>> Invoke(ImmutableArray<Vallavan.Syntax.Position> p)
            {
                return SeqModule.Singleton<ObjectIndexSearchResult<SymbolContext>>(ObjectIndexSearchResult<SymbolContext>.NewFieldGroupIndex(new FieldGroupIndexNode<SymbolContext>(FSharpOption<SymbolContext>.Some(Parent.options.context), id, fieldsacc.Source, FSharpList<PropertyIndexNode<SymbolContext>>.Empty)));
            }
        }

        [CompilationMapping(SourceConstructFlags.Closure)]
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        internal sealed partial class QueryIndexSequence : GeneratedSequenceBase<ObjectIndexSearchResult<SymbolContext>>
        {
            /// <summary>
            /// Indexer options captured alongside the query inputs.
            /// </summary>
            public ObjectSymbolIndexer.Options options;

            /// <summary>
            /// Query item name captured for the generator.
            /// </summary>
            public Vallavan.Syntax.Identifier ItemName;

            public ObjectReference tref;

            /// <summary>
            /// Accumulator of query elements as folded by the caller.
            /// </summary>
            public Folded<QueryElement, IEnumerable<ObjectIndexSearchResult<SymbolContext>>> QueryAccumulator;

            /// <summary>
            /// Generator step counter, hidden from the debugger view.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int State;

            /// <summary>
            /// Element most recently produced by the generator, hidden from the debugger view.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ObjectIndexSearchResult<SymbolContext> current;
        }
    }
}
