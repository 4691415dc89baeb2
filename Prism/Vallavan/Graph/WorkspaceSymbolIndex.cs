/*
 * Maps a table manipulation to its semantic table trigger, and runs a callback on the page a basis
 * object opens, when there is one.
 */
using System;
using Microsoft.FSharp.Core;
using Vallavan.Index;
using Vallavan.Semantics;

namespace Vallavan.Graph;

[AutoOpen]
public static class TableTriggerExtensions
{
    /// <summary>
    /// Only the four listed manipulations map; OnTruncate or any other value throws with the value
    /// in the message.
    /// </summary>
    public static SemanticAnalysis.TableTrigger ToTableTrigger(TableManipulation manipulation) => manipulation switch
    {
        TableManipulation.OnInsert => SemanticAnalysis.TableTrigger.OnInsert,
        TableManipulation.OnModify => SemanticAnalysis.TableTrigger.OnModify,
        TableManipulation.OnDelete => SemanticAnalysis.TableTrigger.OnDelete,
        TableManipulation.OnRename => SemanticAnalysis.TableTrigger.OnRename,
        _ => throw new Exception($"Unexpected discriminator: {manipulation}"),
    };
}

[AutoOpen]
public static class WorkspaceSymbolIndexExtensions
{
    public static void InvokeForOpenPage(
        WorkspaceSymbolIndex @this,
        int objOrExtension,
        DispatchIndex dispatchIndex,
        WorkspaceSymbolIndex symbols,
        FSharpFunc<int, Unit> action)
    {
        var basisObject = @this.TryExactlyOneBasisObject(objOrExtension);
        if (basisObject.IsNone) return;

        var basisObjectInfo = basisObject.Value;

        var page = dispatchIndex.TryGetOpenPage(basisObjectInfo, symbols);
        if (page.IsNone) return;

        action.Invoke(page.Value);
    }
}
