/*
 * Maps a declaration reference to an integer graph node id. tryDeclarationNode picks the path from
 * the kind of reference: database and page trigger events are looked up in the table or page maps
 * of the dispatch index, and any other reference goes through a per-symbol local index. A missing
 * key on any path gives ValueNone rather than an exception, but a trigger value not listed in a
 * switch raises MatchFailureException.
 */
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Vallavan.Index;
using Vallavan.Semantics;

namespace Vallavan.Graph;

[RequireQualifiedAccess]
public static class NodeLookup
{
    /// <summary>
    /// The cast needs a reference that is a DatabaseTriggerEventDeclarationReference, which
    /// tryDeclarationNode checks before calling; any other case would throw InvalidCastException.
    /// </summary>
    internal static FSharpValueOption<int> TryGetDatabaseTriggerEventNode(int symbol, SemanticAnalysis.DeclarationReference localDeclRef, DispatchIndex dispatchIndex, Unit unitVar)
    {
        var declarationReference = (SemanticAnalysis.DeclarationReference.DatabaseTriggerEventDeclarationReference)localDeclRef;
        var field = declarationReference.@field;
        var triggerEvent = declarationReference.Item1;

        switch (triggerEvent)
        {
            // Record-level table triggers are keyed by the table symbol and the event alone, so
            // any field on the reference plays no part here.
            case DatabaseTriggerEvent.OnBeforeInsert:
            case DatabaseTriggerEvent.OnAfterInsert:
            case DatabaseTriggerEvent.OnBeforeModify:
            case DatabaseTriggerEvent.OnAfterModify:
            case DatabaseTriggerEvent.OnBeforeDelete:
            case DatabaseTriggerEvent.OnAfterDelete:
            case DatabaseTriggerEvent.OnBeforeRename:
            case DatabaseTriggerEvent.OnAfterRename:
                var tableEvent = new TableEvent(symbol, triggerEvent);
                return dispatchIndex.tableIndex.eventEntries.TryGetValue(tableEvent, out var node)
                    ? FSharpValueOption<int>.Some(node)
                    : FSharpValueOption<int>.None;
            // Validate triggers are kept per field, so their key also needs the field name.
            case DatabaseTriggerEvent.OnBeforeValidate:
            case DatabaseTriggerEvent.OnAfterValidate:
                // When the reference carries no field, no key can be built and the result is None
                // rather than a lookup.
                if (field == null) return FSharpValueOption<int>.None;
                var tableFieldEvent = new TableFieldEvent(symbol, field.Value.Name, triggerEvent);
                return dispatchIndex.tableIndex.fieldEventEntries.TryGetValue(tableFieldEvent, out var fieldNode)
                    ? FSharpValueOption<int>.Some(fieldNode)
                    : FSharpValueOption<int>.None;
            default:
                throw new MatchFailureException("C:\\workspace\\repos\\vallavan-prism\\PrismForAL\\src\\Graph\\NodeLookup.fs", 19, 18);
        }
    }

    /// <summary>
    /// Works the same way as the database version but reads pageIndex; the cast again depends on
    /// tryDeclarationNode having checked the reference kind first.
    /// </summary>
    internal static FSharpValueOption<int> TryGetPageTriggerEventNode(int symbol, SemanticAnalysis.DeclarationReference localDeclRef, DispatchIndex dispatchIndex, Unit unitVar)
    {
        var declarationReference = (SemanticAnalysis.DeclarationReference.PageTriggerEventDeclarationReference)localDeclRef;
        var triggerEvent = declarationReference.Item1;
        var field = declarationReference.@field;

        switch (triggerEvent)
        {
            case PageTriggerEvent.OnInit:
            case PageTriggerEvent.OnOpenPage:
            case PageTriggerEvent.OnFindRecord:
            case PageTriggerEvent.OnNewRecord:
            case PageTriggerEvent.OnInsertRecord:
            case PageTriggerEvent.OnModifyRecord:
            case PageTriggerEvent.OnDeleteRecord:
            case PageTriggerEvent.OnQueryClosePage:
            case PageTriggerEvent.OnAfterGetRecord:
            case PageTriggerEvent.OnAfterGetCurrRecord:
                // Page-level triggers are keyed by the page symbol and the event only.
                var pageEvent = new PageEvent(symbol, triggerEvent);
                return dispatchIndex.pageIndex.eventEntries.TryGetValue(pageEvent, out var node)
                    ? FSharpValueOption<int>.Some(node)
                    : FSharpValueOption<int>.None;
            // These three triggers are kept per field, so a reference without a field gives None.
            case PageTriggerEvent.OnAfterValidate:
            case PageTriggerEvent.OnValidate:
            case PageTriggerEvent.OnLookup:
                if (field == null) return FSharpValueOption<int>.None;
                var pageFieldEvent = new PageFieldEvent(symbol, field.Value.Name, triggerEvent);
                return dispatchIndex.pageIndex.fieldEventEntries.TryGetValue(pageFieldEvent, out var fieldNode)
                    ? FSharpValueOption<int>.Some(fieldNode)
                    : FSharpValueOption<int>.None;
            default:
                throw new MatchFailureException("C:\\workspace\\repos\\vallavan-prism\\PrismForAL\\src\\Graph\\NodeLookup.fs", 51, 18);
        }
    }

    /// <summary>
    /// Trigger references skip declarationIndex completely. For any other reference, both lookups
    /// must succeed: with symbol 7 and a local key of 3, the result is declarationIndex[7][3]. If
    /// symbol 7 is missing, TryLocalKey is None, or key 3 is absent, the result is None.
    /// </summary>
    public static FSharpValueOption<int> tryDeclarationNode<TLocalIndex>(
        DispatchIndex dispatchIndex,
        IReadOnlyDictionary<int, TLocalIndex> declarationIndex,
        int symbol,
        SemanticAnalysis.DeclarationReference localDeclRef) where TLocalIndex : IReadOnlyDictionary<int, int> =>
        localDeclRef.IsDatabaseTriggerEventDeclarationReference
            ? TryGetDatabaseTriggerEventNode(symbol, localDeclRef, dispatchIndex, null)
        : localDeclRef.IsPageTriggerEventDeclarationReference
            ? TryGetPageTriggerEventNode(symbol, localDeclRef, dispatchIndex, null)
        : declarationIndex.TryGetValue(symbol, out var localReferences)
            ? localDeclRef.TryLocalKey is { IsSome: true } localKey
                ? localReferences.TryGetValue(localKey.Value, out var index)
                    ? FSharpValueOption<int>.Some(index)
                    : FSharpValueOption<int>.None
                : FSharpValueOption<int>.None
            : FSharpValueOption<int>.None;
}
