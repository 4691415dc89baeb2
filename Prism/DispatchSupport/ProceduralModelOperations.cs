/*
 * Provides structural hashing and equality for a ProceduralModel, plus the closure classes that
 * drive an F# mailbox loop. The loop collects ProceduralAtom messages into a
 * ProceduralModelBuilder until a Completed atom arrives. ComputeHash folds each field's hash
 * through Mix in a fixed order. The equality methods compare fields with short-circuiting &&, so
 * the first mismatch ends the check. MailboxProcessorFactory delays MailboxLoopBody, which makes
 * one builder and one completion flag per run and repeats MailboxReceiveStep until that flag is
 * set. ModelAtomHandler adds each atom to the builder; on Completed it builds the model, replies,
 * and sets the flag that stops the loop.
 */
using System;
using System.Collections;
using System.Collections.Frozen;
using System.Collections.Generic;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using Vallavan.Graph.Procedural;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace DispatchSupport;

internal static class ProceduralModelOperations
{
    /// <summary>
    /// Added at every mixing step, so even a zero field hash changes the running value.
    /// </summary>
    private const int GoldenRatio = -1640531527;

    /// <summary>
    /// Each step adds the field hash, the running hash shifted left six, the running hash shifted
    /// right two (arithmetic shift, so the sign is kept) and GoldenRatio, wrapping on overflow
    /// because of unchecked. Example: Mix(0, 5) = GoldenRatio + 5 = -1640531522. The shifted
    /// running hash feeds every step, so the result depends on the order in which fields are mixed.
    /// </summary>
    private static int Mix(int hash, int value)
        => unchecked(GoldenRatio + (value + ((hash << 6) + (hash >> 2))));

    /// <summary>
    /// Starts from zero and mixes, in order, the comparer-based hash of each index set, commitId,
    /// then the label array and each map. Keeping this order fixed keeps the hash of a given model
    /// stable across calls.
    /// </summary>
    internal static int ComputeHash(IEqualityComparer comp, ProceduralModel model, Unit unitVar)
    {
        int hash = 0;
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.rimdsIndexSet));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.userActionsIndexSet));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.triggersIndexSet));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.proceduresIndexSet));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.declarationsIndexSet));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.alObjectsIndexSet));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.modulesIndexSet));
        // commitId is an int and is mixed directly, not hashed through the comparer.
        hash = Mix(hash, model.commitId);
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.labelArray));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.methodKindMap));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.nameMap));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.positionMap));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.flowOutMap));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.flowInMap));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.childrenMap));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.parentMap));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.objectSymbolMap));
        hash = Mix(hash, GenericHashWithComparerIntrinsic(comp, model.moduleIdMap));
        return hash;
    }

    /// <summary>
    /// Compares the label array, commitId and the seven index sets using comp. Because &amp;&amp;
    /// short-circuits, a commitId mismatch returns false before any index set is compared.
    /// </summary>
    internal static bool AreGraphFieldsEqual(ProceduralModel model, ProceduralModel other, IEqualityComparer comp, Unit unitVar)
    {
        return GenericEqualityWithComparerIntrinsic(comp, model.labelArray, other.labelArray)
            && model.commitId == other.commitId
            && GenericEqualityWithComparerIntrinsic(comp, model.modulesIndexSet, other.modulesIndexSet)
            && GenericEqualityWithComparerIntrinsic(comp, model.alObjectsIndexSet, other.alObjectsIndexSet)
            && GenericEqualityWithComparerIntrinsic(comp, model.declarationsIndexSet, other.declarationsIndexSet)
            && GenericEqualityWithComparerIntrinsic(comp, model.proceduresIndexSet, other.proceduresIndexSet)
            && GenericEqualityWithComparerIntrinsic(comp, model.triggersIndexSet, other.triggersIndexSet)
            && GenericEqualityWithComparerIntrinsic(comp, model.userActionsIndexSet, other.userActionsIndexSet)
            && GenericEqualityWithComparerIntrinsic(comp, model.rimdsIndexSet, other.rimdsIndexSet);
    }

    /// <summary>
    /// Compares the eight node maps first and only then calls AreGraphFieldsEqual for the label
    /// array, commitId and index sets. True means each of those fields matched under comp.
    /// </summary>
    internal static bool AreAllFieldsEqual(ProceduralModel model, ProceduralModel other, IEqualityComparer comp, Unit unitVar)
    {
        return GenericEqualityWithComparerIntrinsic(comp, model.objectSymbolMap, other.objectSymbolMap)
            && GenericEqualityWithComparerIntrinsic(comp, model.parentMap, other.parentMap)
            && GenericEqualityWithComparerIntrinsic(comp, model.childrenMap, other.childrenMap)
            && GenericEqualityWithComparerIntrinsic(comp, model.flowInMap, other.flowInMap)
            && GenericEqualityWithComparerIntrinsic(comp, model.flowOutMap, other.flowOutMap)
            && GenericEqualityWithComparerIntrinsic(comp, model.positionMap, other.positionMap)
            && GenericEqualityWithComparerIntrinsic(comp, model.nameMap, other.nameMap)
            && GenericEqualityWithComparerIntrinsic(comp, model.methodKindMap, other.methodKindMap)
            && AreGraphFieldsEqual(model, other, comp, null);
    }

    /// <summary>
    /// Uses F#'s ER equality, under which NaN equals itself, with no comparer argument. Compares
    /// methodKindMap, the label array, commitId and the seven index sets; the other maps take no
    /// part in this check.
    /// </summary>
    internal static bool AreEqualByEquality(ProceduralModel model, ProceduralModel other, Unit unitVar)
    {
        return GenericEqualityERIntrinsic(model.methodKindMap, other.methodKindMap)
            && GenericEqualityERIntrinsic(model.labelArray, other.labelArray)
            && model.commitId == other.commitId
            && GenericEqualityERIntrinsic(model.modulesIndexSet, other.modulesIndexSet)
            && GenericEqualityERIntrinsic(model.alObjectsIndexSet, other.alObjectsIndexSet)
            && GenericEqualityERIntrinsic(model.declarationsIndexSet, other.declarationsIndexSet)
            && GenericEqualityERIntrinsic(model.proceduresIndexSet, other.proceduresIndexSet)
            && GenericEqualityERIntrinsic(model.triggersIndexSet, other.triggersIndexSet)
            && GenericEqualityERIntrinsic(model.userActionsIndexSet, other.userActionsIndexSet)
            && GenericEqualityERIntrinsic(model.rimdsIndexSet, other.rimdsIndexSet);
    }

    /// <summary>
    /// Reusable F# function that returns a label entry's value, for places that need an FSharpFunc;
    /// the shared Instance avoids allocating a closure per use.
    /// </summary>
    [Serializable]
    internal sealed class LabelValueSelector : FSharpFunc<KeyValuePair<int, ProceduralNodeLabel>, ProceduralNodeLabel>
    {
        internal LabelValueSelector()
        {
        }

        public override ProceduralNodeLabel Invoke(KeyValuePair<int, ProceduralNodeLabel> entry)
            => entry.Value;

        internal static readonly LabelValueSelector Instance = new LabelValueSelector();
    }

    /// <summary>
    /// Key counterpart of LabelValueSelector: it yields the int key of a label entry.
    /// </summary>
    [Serializable]
    internal sealed class LabelKeySelector : FSharpFunc<KeyValuePair<int, ProceduralNodeLabel>, int>
    {
        internal LabelKeySelector()
        {
        }

        public override int Invoke(KeyValuePair<int, ProceduralNodeLabel> entry)
            => entry.Key;

        internal static readonly LabelKeySelector Instance = new LabelKeySelector();
    }

    /// <summary>
    /// Each HashSetKey/FrozenSet pair splits a KeyValuePair&lt;int, HashSet&lt;int&gt;&gt; into its
    /// key and a frozen copy of its value.
    /// </summary>
    internal static class HashSetKeyOne
    {
        internal static int Invoke(KeyValuePair<int, HashSet<int>> entry)
            => entry.Key;
    }

    internal static class FrozenSetOne
    {
        /// <summary>
        /// ToFrozenSet copies the elements into a read-only set, so later changes to the source
        /// HashSet do not reach the result.
        /// </summary>
        internal static FrozenSet<int> Invoke(KeyValuePair<int, HashSet<int>> entry)
            => FrozenSet.ToFrozenSet(entry.Value);
    }

    internal static class HashSetKeyTwo
    {
        internal static int Invoke(KeyValuePair<int, HashSet<int>> entry)
            => entry.Key;
    }

    internal static class FrozenSetTwo
    {
        internal static FrozenSet<int> Invoke(KeyValuePair<int, HashSet<int>> entry)
            => FrozenSet.ToFrozenSet(entry.Value);
    }

    internal static class HashSetKeyThree
    {
        internal static int Invoke(KeyValuePair<int, HashSet<int>> entry)
            => entry.Key;
    }

    internal static class FrozenSetThree
    {
        internal static FrozenSet<int> Invoke(KeyValuePair<int, HashSet<int>> entry)
            => FrozenSet.ToFrozenSet(entry.Value);
    }

    /// <summary>
    /// Loop condition for MailboxLoopBody's While. It returns true until ModelAtomHandler sets the
    /// shared completed cell.
    /// </summary>
    [Serializable]
    internal sealed class NotCompletedPredicate : FSharpFunc<Unit, bool>
    {
        /// <summary>
        /// Same FSharpRef instance the handler holds, so the handler's write is seen here on the
        /// next check.
        /// </summary>
        public FSharpRef<bool> completed;

        internal NotCompletedPredicate(FSharpRef<bool> completed)
        {
            this.completed = completed;
        }

        public override bool Invoke(Unit unitVar)
            => !completed.Value;
    }

    [Serializable]
    internal sealed class ModelAtomHandler : FSharpFunc<ProceduralAtom, FSharpAsync<Unit>>
    {
        public ProceduralModelBuilder builder;
        public FSharpRef<bool> completed;

        internal ModelAtomHandler(ProceduralModelBuilder builder, FSharpRef<bool> completed)
        {
            this.builder = builder;
            this.completed = completed;
        }

        public override FSharpAsync<Unit> Invoke(ProceduralAtom atom)
        {
            // On Completed, the atoms gathered so far are built into a model and sent back on the
            // reply channel carried by the atom. Setting completed afterwards makes the While
            // predicate false, so this builder is not used again after Build.
            if (atom is ProceduralAtom.Completed completedAtom)
            {
                FSharpAsyncReplyChannel<ProceduralModel> replyChannel = completedAtom.Item;
                ProceduralModel model = builder.Build();
                replyChannel.Reply(model);
                completed.Value = true;
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
            // Any other atom is accumulated. Zero finishes at once, so the loop goes straight back
            // to receiving.
            builder.Add(atom);
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
        }
    }

    /// <summary>
    /// One loop iteration: wait for the next atom, then bind it to a new ModelAtomHandler that
    /// shares this run's builder and flag.
    /// </summary>
    [Serializable]
    internal sealed class MailboxReceiveStep : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public FSharpMailboxProcessor<ProceduralAtom> inbox;
        public ProceduralModelBuilder builder;
        public FSharpRef<bool> completed;

        internal MailboxReceiveStep(FSharpMailboxProcessor<ProceduralAtom> inbox, ProceduralModelBuilder builder, FSharpRef<bool> completed)
        {
            this.inbox = inbox;
            this.builder = builder;
            this.completed = completed;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // A null timeout is F#'s None, so the receive waits with no time limit.
            FSharpAsync<ProceduralAtom> receive = inbox.Receive(null);
            FSharpFunc<ProceduralAtom, FSharpAsync<Unit>> handler = new ModelAtomHandler(builder, completed);
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind(receive, handler);
        }
    }

    [Serializable]
    internal sealed class MailboxLoopBody : FSharpFunc<Unit, FSharpAsync<Unit>>
    {
        public ProceduralModelBuilderOptions options;
        public FSharpMailboxProcessor<ProceduralAtom> inbox;

        internal MailboxLoopBody(ProceduralModelBuilderOptions options, FSharpMailboxProcessor<ProceduralAtom> inbox)
        {
            this.options = options;
            this.inbox = inbox;
        }

        public override FSharpAsync<Unit> Invoke(Unit unitVar)
        {
            // These are created inside Invoke, which runs under Delay. Each start of the async
            // therefore gets its own builder and flag, not ones made when the factory was invoked.
            var builder = new ProceduralModelBuilder(options);
            var completed = new FSharpRef<bool>(false);
            // Delay wraps the receive step so that While builds a new receive on each iteration.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.While(
                new NotCompletedPredicate(completed),
                ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new MailboxReceiveStep(inbox, builder, completed)));
        }
    }

    /// <summary>
    /// Body function handed to a MailboxProcessor. It captures only options and returns a delayed
    /// loop, so no builder exists until the processor starts running the async.
    /// </summary>
    [Serializable]
    internal sealed class MailboxProcessorFactory : FSharpFunc<FSharpMailboxProcessor<ProceduralAtom>, FSharpAsync<Unit>>
    {
        public ProceduralModelBuilderOptions options;

        internal MailboxProcessorFactory(ProceduralModelBuilderOptions options)
        {
            this.options = options;
        }

        public override FSharpAsync<Unit> Invoke(FSharpMailboxProcessor<ProceduralAtom> inbox)
            => ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new MailboxLoopBody(options, inbox));
    }
}
