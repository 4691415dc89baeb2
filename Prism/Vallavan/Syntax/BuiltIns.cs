// Part of the AL syntax tree: the built-in catalog that DataTypeIndex is built from.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax;

// A built-in method: its name, the id its overloads share, what it returns (None: nothing) and the type it belongs to.
[Serializable]
public sealed class BuiltInFunctionDefinition
{
    /// <summary>
    /// id is shared by all overloads of one method; it alone is printed by ToString, so overloads
    /// print the same.
    /// </summary>
    internal readonly string name, id;
    /// <summary>
    /// None means the method returns nothing. FSharpOption None is null at runtime, so test it with
    /// IsSome or IsNone rather than calling members on it.
    /// </summary>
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

// A built-in data type as the catalog lists it: its methods as "Name:ReturnType" words (no return type: returns nothing)
// and the members of an option type.
public sealed class ALDataType
{
    /// <summary>
    /// The three method and member fields hold the raw catalog words. For a type with no catalog
    /// line they are empty strings, never null.
    /// </summary>
    internal readonly string name, instanceMethods, staticMethods, members;
    internal readonly TypeId typeId;
    public string Name => name;
    public TypeId TypeId => typeId;
    public ALDataType(string name, TypeId typeId, string instanceMethods, string staticMethods, string members) { this.name = name; this.typeId = typeId; this.instanceMethods = instanceMethods; this.staticMethods = staticMethods; this.members = members; }
    public override string ToString() => name;
}

// Record functions that take a field as argument (Rec.SetRange(Field, ...)).
public enum FieldArgumentTableFunction
{
    CALCFIELDS, CALCSUMS, COPYFILTER, FIELDACTIVE, FIELDCAPTION, FIELDERROR, FIELDNAME, FIELDNO, GETASCENDING, GETFILTER, GETRANGEMAX,
    GETRANGEMIN, MODIFYALL, RELATION, SETASCENDING, SETAUTOCALCFIELDS, SETCURRENTKEY, SETFILTER, SETRANGE, TESTFIELD, VALIDATE,
}

// The built-in catalog: every AL type with its methods and members, read from BuiltIns.txt, and type names resolved to type definitions.
public static class BuiltInFunction
{
    // Filled by BuiltInRegistry when the index is first used.
    public static readonly Dictionary<string, FieldArgumentTableFunction> FieldArgumentFunctions = new(StringComparer.OrdinalIgnoreCase);

    // The lines of BuiltIns.txt by type: "Type: instance methods | static methods" and "Type:: members".
    static readonly Dictionary<TypeId, (string instance, string @static, string members)> Catalog = ReadCatalog();

    /// <summary>
    /// Runs once, while Catalog is initialised, so any exception here surfaces as a
    /// TypeInitializationException on first use of BuiltInFunction.
    /// </summary>
    static Dictionary<TypeId, (string instance, string @static, string members)> ReadCatalog()
    {
        var catalog = new Dictionary<TypeId, (string instance, string @static, string members)>();
        // The name must match the embedded resource. If the stream is missing,
        // GetManifestResourceStream returns null and the StreamReader constructor throws.
        using var reader = new StreamReader(typeof(BuiltInFunction).Assembly.GetManifestResourceStream("Vallavan.Syntax.BuiltIns.txt"));
        for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
        {
            // Blank lines and lines starting with # are skipped.
            if (line.Length == 0 || line[0] == '#') continue;
            var colon = line.IndexOf(':');
            // Enum.Parse ignores case here and throws on a name that is not a TypeId. Every line
            // that is not skipped must contain a colon.
            var typeId = Enum.Parse<TypeId>(line[..colon], true);
            // Starting from any earlier entry lets a type's "Type:" and "Type::" lines merge into
            // one entry in either order; a second line of the same kind replaces the first.
            var entry = catalog.GetValueOrDefault(typeId);
            // A doubled colon marks the members line.
            if (line[colon + 1] == ':') entry.members = line[(colon + 2)..].Trim();
            else
            {
                // Text before the first '|' holds the instance methods and text after it the
                // static methods. Without a '|' the static list is empty, and any parts after a
                // second '|' are dropped.
                var methods = line[(colon + 1)..].Split('|');
                (entry.instance, entry.@static) = (methods[0].Trim(), methods.Length > 1 ? methods[1].Trim() : "");
            }
            catalog[typeId] = entry;
        }
        return catalog;
    }

    // One entry per type id; TemporaryRecord shares the name and the methods of Record.
    internal static readonly ImmutableArray<ALDataType> DataTypes = Enum.GetValues<TypeId>()
        .Select(t => (t, name: TypeIdModule.typeName(t), entry: Catalog.GetValueOrDefault(t == TypeId.TemporaryRecord ? TypeId.Record : t)))
        .Select(x => new ALDataType(x.name, x.t, x.entry.instance ?? "", x.entry.@static ?? "", x.entry.members ?? ""))
        .ToImmutableArray();

    /// <summary>
    /// The name is parsed ignoring case, and Enum.TryParse also accepts a numeric string, which
    /// resolves to the TypeId of that value. Types that need arguments throw unless handled below.
    /// </summary>
    public static TypeDefinition ResolveTypeDefinition(string typeName)
    {
        if (!Enum.TryParse(typeName, true, out TypeId t)) throw new ArgumentException($"Not a built-in type: {typeName}", nameof(typeName));
        // Text and SecretText are built with no length and empty positions.
        if (t == TypeId.Text) return TypeDefinition.NewTypeText(null, ImmutableArray<Position>.Empty);
        if (t == TypeId.SecretText) return TypeDefinition.NewTypeSecretText(null, ImmutableArray<Position>.Empty);
        // Generic becomes a type parameter named T with default positions.
        if (t == TypeId.Generic) return TypeDefinition.NewTypeGeneric(new Identifier("T", default));
        var td = Extensions.ToTypeDefinition(t);
        // ToTypeDefinition gives None for types it cannot build without arguments; that case is
        // turned into an ArgumentException.
        return td.IsSome ? td.Value : throw new ArgumentException($"Type {typeName} needs arguments", nameof(typeName));
    }
}
