// Part of the AL syntax tree (issue 6): the built-in catalog that DataTypeIndex is built from.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax;

// A built-in method: its name, the id its overloads share, what it returns (None: nothing) and the type it belongs to.
[Serializable]
public sealed class BuiltInFunctionDefinition
{
    internal readonly string name, id;
    internal readonly FSharpOption<TypeDefinition> returnType;
    internal readonly TypeId typeId;
    public string Name => name;
    public string Id => id;
    public FSharpOption<TypeDefinition> ReturnType => returnType;
    public TypeId TypeId => typeId;
    public BuiltInFunctionDefinition(string name, string id, FSharpOption<TypeDefinition> returnType, TypeId typeId) { this.name = name; this.id = id; this.returnType = returnType; this.typeId = typeId; }
    public override string ToString() => id;
}

// A built-in data type of the index, by its AL name.
[Serializable]
public sealed class DataType
{
    internal readonly string name;
    public string Name => name;
    public DataType(string name) { this.name = name; }
    public override string ToString() => name;
}

// A named member of a built-in data type (Verbosity::Error).
[Serializable]
public sealed class DataTypeMember
{
    internal readonly string name;
    public string Name => name;
    public DataTypeMember(string name) { this.name = name; }
    public override string ToString() => name;
}

// A built-in data type as the catalog lists it: its methods as "Name:ReturnType" words (no return type: returns nothing).
public sealed class ALDataType
{
    internal readonly string name, instanceMethods, staticMethods;
    internal readonly TypeId typeId;
    public string Name => name;
    public TypeId TypeId => typeId;
    public ALDataType(string name, TypeId typeId, string instanceMethods, string staticMethods) { this.name = name; this.typeId = typeId; this.instanceMethods = instanceMethods; this.staticMethods = staticMethods; }
    public override string ToString() => name;
}

// Record functions that take a field as argument (Rec.SetRange(Field, ...)).
public enum FieldArgumentTableFunction
{
    CALCFIELDS, CALCSUMS, COPYFILTER, FIELDACTIVE, FIELDCAPTION, FIELDERROR, FIELDNAME, FIELDNO, GETASCENDING, GETFILTER, GETRANGEMAX,
    GETRANGEMIN, MODIFYALL, RELATION, SETASCENDING, SETAUTOCALCFIELDS, SETCURRENTKEY, SETFILTER, SETRANGE, TESTFIELD, VALIDATE,
}

// The built-in catalog: every AL type, with the methods the analyser names and classifies, and type names resolved to type definitions.
public static class BuiltInFunction
{
    // Filled by BuiltInRegistry when the index is first used.
    public static readonly Dictionary<string, FieldArgumentTableFunction> FieldArgumentFunctions = new(StringComparer.OrdinalIgnoreCase);

    const string RecordOperations = "Insert:Boolean Modify:Boolean Delete:Boolean DeleteAll Truncate Rename:Boolean Init Count:Integer CountApprox:Integer Find:Boolean FindFirst:Boolean FindLast:Boolean FindSet:Boolean Get:Boolean";
    const string FieldArgumentMethods = "CalcFields:Boolean CalcSums:Boolean CopyFilter FieldActive:Boolean FieldCaption:Text FieldError FieldName:Text FieldNo:Integer GetAscending:Boolean GetFilter:Text GetRangeMax:Any GetRangeMin:Any ModifyAll Relation:Integer SetAscending SetAutoCalcFields:Boolean SetCurrentKey:Boolean SetFilter SetRange TestField Validate";
    const string ReportOutput = "Run RunModal RunRequestPage:Text Execute Print SaveAs:Boolean SaveAsExcel:Boolean SaveAsHtml:Boolean SaveAsPdf:Boolean SaveAsWord:Boolean SaveAsXml:Boolean";
    const string QuerySave = "SaveAsCsv:Boolean SaveAsXml:Boolean SaveAsJson:Boolean";

    static readonly Dictionary<TypeId, (string instance, string @static)> Methods = new()
    {
        [TypeId.Record] = (RecordOperations + " " + FieldArgumentMethods, ""),
        [TypeId.RecordRef] = (RecordOperations, ""),
        [TypeId.Database] = ("", "Commit"),
        [TypeId.Session] = ("", "StartSession:Boolean"),
        [TypeId.Codeunit] = ("Run:Boolean", "Run:Boolean"),
        [TypeId.Page] = ("Run RunModal:Action Close SetRecord EnqueueBackgroundTask:Boolean", "Run RunModal:Action"),
        [TypeId.Report] = (ReportOutput, ReportOutput),
        [TypeId.Query] = ("Open:Boolean Read:Boolean Close " + QuerySave, QuerySave),
        [TypeId.XMLport] = ("Run Import:Boolean Export:Boolean", "Run Import:Boolean Export:Boolean"),
    };

    // One entry per type id; TemporaryRecord shares the name Record.
    internal static readonly ImmutableArray<ALDataType> DataTypes = Enum.GetValues<TypeId>()
        .Select(t => new ALDataType(TypeIdModule.typeName(t), t, Methods.GetValueOrDefault(t).instance ?? "", Methods.GetValueOrDefault(t).@static ?? ""))
        .ToImmutableArray();

    public static TypeDefinition ResolveTypeDefinition(string typeName)
    {
        if (!Enum.TryParse(typeName, true, out TypeId t)) throw new ArgumentException($"Not a built-in type: {typeName}", nameof(typeName));
        if (t == TypeId.Text) return TypeDefinition.NewTypeText(null, ImmutableArray<Position>.Empty);
        var td = Extensions.ToTypeDefinition(t);
        return td.IsSome ? td.Value : throw new ArgumentException($"Type {typeName} needs arguments", nameof(typeName));
    }
}
