/*
 * Sorts built-in function calls into the categories the graph uses, and joins a table manipulation
 * with a publisher timing into one before/after trigger event. Each predicate checks the call's
 * TypeId and then compares names with InvariantCultureIgnoreCase, so "findset" and "FindSet" match
 * alike. TryGetTableManipulation maps record write calls to a manipulation. Each TryBind method
 * first checks the call's type and name, then hands the argument expression to a helper and
 * returns that helper's ObjectReference, or None when the call doesn't match.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Vallavan.Index;
using Vallavan.Semantics;
using Vallavan.Syntax;

namespace Vallavan.Graph;

[AutoOpen]
public static class DatabaseTriggerEventExtensions
{
    /// <summary>
    /// Any timing that isn't IsAfter counts as before, so (OnModify, after) gives OnAfterModify and
    /// (OnModify, anything else) gives OnBeforeModify. Every other manipulation, including the
    /// OnTruncate that TryGetTableManipulation can return, throws with both inputs in the message.
    /// </summary>
    public static DatabaseTriggerEvent ToDatabaseTriggerEvent(TableManipulation manipulation, EventPublisherTiming timing) =>
        manipulation switch
        {
            TableManipulation.OnInsert => timing.IsAfter ? DatabaseTriggerEvent.OnAfterInsert : DatabaseTriggerEvent.OnBeforeInsert,
            TableManipulation.OnModify => timing.IsAfter ? DatabaseTriggerEvent.OnAfterModify : DatabaseTriggerEvent.OnBeforeModify,
            TableManipulation.OnDelete => timing.IsAfter ? DatabaseTriggerEvent.OnAfterDelete : DatabaseTriggerEvent.OnBeforeDelete,
            TableManipulation.OnRename => timing.IsAfter ? DatabaseTriggerEvent.OnAfterRename : DatabaseTriggerEvent.OnBeforeRename,
            _ => throw new Exception($"Unexpected input: {manipulation} {timing}"),
        };
}

[AutoOpen]
public static partial class BuiltInFunctionExtensions
{
    /// <summary>
    /// Built once. The comparer given to ToFrozenSet is what makes Contains ignore case.
    /// </summary>
    internal static FrozenSet<string> tableReadFunctions { get; } =
        new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { "Count", "CountApprox", "Find", "FindFirst", "FindLast", "FindSet", "Get" }
            .ToFrozenSet(StringComparer.InvariantCultureIgnoreCase);

    /// <summary>
    /// Only Record and RecordRef calls map. ModifyAll shares OnModify with Modify, and DeleteAll
    /// shares OnDelete with Delete. Arms are tried in order, and any other name or type gives None;
    /// Rename is not mapped here and is covered by IsRenameFunction.
    /// </summary>
    public static FSharpValueOption<TableManipulation> TryGetTableManipulation(BuiltInFunctionDefinition a) => a.TypeId switch
    {
        TypeId.Record or TypeId.RecordRef when string.Equals(a.Name, "Insert", StringComparison.InvariantCultureIgnoreCase)
            => FSharpValueOption<TableManipulation>.NewValueSome(TableManipulation.OnInsert),
        TypeId.Record or TypeId.RecordRef when string.Equals(a.Name, "Modify", StringComparison.InvariantCultureIgnoreCase)
            || string.Equals(a.Name, "ModifyAll", StringComparison.InvariantCultureIgnoreCase)
            => FSharpValueOption<TableManipulation>.NewValueSome(TableManipulation.OnModify),
        TypeId.Record or TypeId.RecordRef when string.Equals(a.Name, "Delete", StringComparison.InvariantCultureIgnoreCase)
            || string.Equals(a.Name, "DeleteAll", StringComparison.InvariantCultureIgnoreCase)
            => FSharpValueOption<TableManipulation>.NewValueSome(TableManipulation.OnDelete),
        TypeId.Record or TypeId.RecordRef when string.Equals(a.Name, "Truncate", StringComparison.InvariantCultureIgnoreCase)
            => FSharpValueOption<TableManipulation>.NewValueSome(TableManipulation.OnTruncate),
        _ => FSharpValueOption<TableManipulation>.None,
    };

    /// <summary>
    /// Commit counts only on the Database type.
    /// </summary>
    public static bool IsCommitFunction(BuiltInFunctionDefinition a) => a.TypeId == TypeId.Database
        && string.Equals(a.Name, "Commit", StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// A read is a name in tableReadFunctions on a record type only, so Get called on a Page type
    /// gives false.
    /// </summary>
    public static bool IsTableReadFunction(BuiltInFunctionDefinition a) => a.TypeId switch
    {
        TypeId.Record or TypeId.RecordRef => tableReadFunctions.Contains(a.Name),
        _ => false,
    };

    public static bool IsRenameFunction(BuiltInFunctionDefinition a) => a.TypeId switch
    {
        TypeId.Record or TypeId.RecordRef => string.Equals(a.Name, "Rename", StringComparison.InvariantCultureIgnoreCase),
        _ => false,
    };

    public static bool IsInitFunction(BuiltInFunctionDefinition a) => a.TypeId switch
    {
        TypeId.Record or TypeId.RecordRef => string.Equals(a.Name, "Init", StringComparison.InvariantCultureIgnoreCase),
        _ => false,
    };

    /// <summary>
    /// Matches Run on Codeunit only. Run on Page, Report and XMLport is checked by
    /// IsRunOrRunModalInvocation, IsRunOrRunModalOnReport and IsXmlPortRunFunction.
    /// </summary>
    public static bool IsRunInvocation(BuiltInFunctionDefinition a) => a.TypeId == TypeId.Codeunit
        && string.Equals(a.Name, "Run", StringComparison.InvariantCultureIgnoreCase);

    public static bool IsRunOrRunModalInvocation(BuiltInFunctionDefinition a) =>
        a.TypeId == TypeId.Page
        && (string.Equals(a.Name, "Run", StringComparison.InvariantCultureIgnoreCase)
            || string.Equals(a.Name, "RunModal", StringComparison.InvariantCultureIgnoreCase));

    public static bool IsOpenFunction(BuiltInFunctionDefinition a) => a.TypeId == TypeId.Query
        && string.Equals(a.Name, "Open", StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// Checks the name only, with no TypeId, so the caller must already know which object type the
    /// call is on.
    /// </summary>
    public static bool IsSaveAsFormatName(string name) =>
        string.Equals("SaveAsCsv", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("SaveAsXml", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("SaveAsJson", name, StringComparison.InvariantCultureIgnoreCase);

    public static bool IsReadFunction(BuiltInFunctionDefinition a) => a.TypeId == TypeId.Query
        && string.Equals(a.Name, "Read", StringComparison.InvariantCultureIgnoreCase);

    public static bool IsRunRequestPageFunction(BuiltInFunctionDefinition a) => a.TypeId == TypeId.Report
        && string.Equals(a.Name, "RunRequestPage", StringComparison.InvariantCultureIgnoreCase);

    public static bool IsRunOrRunModalOnReport(BuiltInFunctionDefinition a) => a.TypeId == TypeId.Report
        && (string.Equals(a.Name, "Run", StringComparison.InvariantCultureIgnoreCase)
            || string.Equals(a.Name, "RunModal", StringComparison.InvariantCultureIgnoreCase));

    /// <summary>
    /// Name-only test like IsSaveAsFormatName; it matches Run or RunModal on any type.
    /// </summary>
    public static bool IsRunName(string name) =>
        string.Equals("Run", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("RunModal", name, StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// Name-only test against the fixed list of output names, again with no TypeId check.
    /// </summary>
    public static bool IsOutputFunctionName(string name) =>
        string.Equals("Execute", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("Print", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("SaveAs", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("SaveAsExcel", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("SaveAsHtml", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("SaveAsPdf", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("SaveAsWord", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("SaveAsXml", name, StringComparison.InvariantCultureIgnoreCase)
        || string.Equals("SaveAsJson", name, StringComparison.InvariantCultureIgnoreCase);

    public static bool IsXmlPortRunFunction(BuiltInFunctionDefinition a) => a.TypeId == TypeId.XMLport
        && string.Equals(a.Name, "Run", StringComparison.InvariantCultureIgnoreCase);

    public static bool IsImportFunction(BuiltInFunctionDefinition a) => a.TypeId == TypeId.XMLport
        && string.Equals(a.Name, "Import", StringComparison.InvariantCultureIgnoreCase);

    public static bool IsExportFunction(BuiltInFunctionDefinition a) => a.TypeId == TypeId.XMLport
        && string.Equals(a.Name, "Export", StringComparison.InvariantCultureIgnoreCase);

    public static bool IsCloseFunction(BuiltInFunctionDefinition a) => a.TypeId == TypeId.Page
        && string.Equals(a.Name, "Close", StringComparison.InvariantCultureIgnoreCase);

    public static bool IsSetRecordFunction(BuiltInFunctionDefinition a) => a.TypeId == TypeId.Page
        && string.Equals(a.Name, "SetRecord", StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// The type-and-name guard ensures TryGetBackgroundTaskCodeunit runs only for
    /// Page.EnqueueBackgroundTask, and argsOpt is passed on unchanged.
    /// </summary>
    public static FSharpValueOption<ObjectReference> TryBindEnqueueBackgroundTask(BuiltInFunctionDefinition @this, FSharpValueOption<Expression> argsOpt) =>
        @this.TypeId switch
        {
            TypeId.Page when string.Equals(@this.Name, "EnqueueBackgroundTask", StringComparison.InvariantCultureIgnoreCase) =>
                TryGetBackgroundTaskCodeunit(argsOpt, null),
            _ => FSharpValueOption<ObjectReference>.None,
        };

    /// <summary>
    /// Only Codeunit.Run reaches TryGetRunCodeunit; Run on any other type gives None.
    /// </summary>
    public static FSharpValueOption<ObjectReference> TryBindRunCall(BuiltInFunctionDefinition @this, FSharpValueOption<Expression> argsOpt) =>
        @this.TypeId switch
        {
            TypeId.Codeunit when string.Equals(@this.Name, "Run", StringComparison.InvariantCultureIgnoreCase) =>
                TryGetRunCodeunit(argsOpt, null),
            _ => FSharpValueOption<ObjectReference>.None,
        };

    /// <summary>
    /// The when clause covers both names, so the Page type is required for Run and RunModal alike
    /// before TryGetRunPage runs.
    /// </summary>
    public static FSharpValueOption<ObjectReference> TryBindRunOrRunModal(BuiltInFunctionDefinition @this, FSharpValueOption<Expression> argsOpt) =>
        @this.TypeId switch
        {
            TypeId.Page when string.Equals(@this.Name, "Run", StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(@this.Name, "RunModal", StringComparison.InvariantCultureIgnoreCase)
                => TryGetRunPage(argsOpt, null),
            _ => FSharpValueOption<ObjectReference>.None,
        };

    /// <summary>
    /// Validate counts on both Record and RecordRef.
    /// </summary>
    public static bool IsValidateFunction(BuiltInFunctionDefinition a) =>
        (a.TypeId == TypeId.Record || a.TypeId == TypeId.RecordRef)
        && string.Equals(a.Name, "Validate", StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// Only Session.StartSession reaches TryGetSessionCodeunit; every other call gives None.
    /// </summary>
    public static FSharpValueOption<ObjectReference> TryBindStartSession(BuiltInFunctionDefinition @this, FSharpValueOption<Expression> argsOpt) =>
        @this.TypeId switch
        {
            TypeId.Session when string.Equals(@this.Name, "StartSession", StringComparison.InvariantCultureIgnoreCase) =>
                TryGetSessionCodeunit(argsOpt, null),
            _ => FSharpValueOption<ObjectReference>.None,
        };
}
