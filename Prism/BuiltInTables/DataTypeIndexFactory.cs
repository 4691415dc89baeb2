/*
 * Builds the DataTypeIndex from the BuiltInFunction catalog. It filters the catalog's data types,
 * then for each entry registers a DataType by name and by TypeId, turns the space-separated method
 * lists into function definitions, and splits the member list into DataTypeMembers. The mutable
 * maps are filled in one pass and then frozen into the index, and name lookups ignore case
 * throughout. The trace span records the names of the unqualified static methods before the index
 * is returned.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;
using Vallavan.Basis;
using Vallavan.Syntax;

namespace BuiltInTables
{
    // The data access kinds of record functions (local to the catalog; the code graph has its own Rimd union).
    internal enum Rimd { Read, Modify, Delete }

    internal static partial class BuiltInRegistry
    {
        internal sealed partial class DataTypeIndexFactory
        {
            // Builds the index from the catalog of BuiltInFunction.
            public override DataTypeIndex Invoke(Unit unitVar)
            {
                // span may be null, which using permits; it stays open until the method returns,
                // after its tag is set.
                using var span = trace.Info();
                var alTypes = BuiltInFunction.DataTypes.Where(NotStringDataTypeFilter.Instance.Invoke).ToList();
                // DistinctBy keeps the first entry for each case-insensitive name, so return types
                // resolve to that entry even when the catalog repeats a name.
                var alByName = alTypes.DistinctBy(a => a.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(a => a.Name, StringComparer.OrdinalIgnoreCase);
                var dataTypeMembers = new Dictionary<string, Dictionary<string, DataTypeMember>>(StringComparer.OrdinalIgnoreCase);
                var staticMethods = new Dictionary<string, IMultiMap<string, BuiltInFunctionDefinition>>(StringComparer.OrdinalIgnoreCase);
                IMultiMap<string, BuiltInFunctionDefinition> unqualified = new MultiMap<string, BuiltInFunctionDefinition>(StringComparer.OrdinalIgnoreCase);
                var instanceMethods = new Dictionary<TypeId, IMultiMap<string, BuiltInFunctionDefinition>>();
                var genericReturn = new List<BuiltInFunctionDefinition>();
                var byTypeId = new Dictionary<TypeId, DataType>();
                var byName = new Dictionary<string, DataType>(StringComparer.OrdinalIgnoreCase);
                foreach (var al in alTypes)
                {
                    // Entries whose names differ only in case share one DataType, but each TypeId
                    // must be new, because Add throws on a repeat. For example, "Code" with TypeId
                    // 1 and "code" with TypeId 2 give one DataType under both ids.
                    if (!byName.TryGetValue(al.Name, out var dt)) byName.Add(al.Name, dt = new DataType(al.Name));
                    byTypeId.Add(al.TypeId, dt);
                    // Definitions turns the word "Count:Integer" into the name Count, the full
                    // name "Type.Count", and Integer's type definition. A word without a colon has
                    // no return type. A name after the colon that is absent from the filtered
                    // entries makes the alByName lookup throw KeyNotFoundException. Instance
                    // methods are passed with the entry's TypeId, and static methods with both the
                    // per-name map and the unqualified map.
                    foreach (var f in Definitions(al, al.instanceMethods, alByName)) AddInstanceMethod(instanceMethods, genericReturn, al.TypeId, f);
                    foreach (var f in Definitions(al, al.staticMethods, alByName)) AddDataTypeStaticMethod(staticMethods, unqualified, dt, f);
                    // Members are the entry's space-separated words; repeated spaces yield no
                    // empty members.
                    foreach (var member in al.members.Split(' ', StringSplitOptions.RemoveEmptyEntries)) AddDataTypeMember(dataTypeMembers, dt, new DataTypeMember(member));
                }
                // Freezing happens only after every entry is processed; the name-keyed tables keep
                // the case-insensitive comparer, while the TypeId tables use default equality.
                var index = new DataTypeIndex
                {
                    unqualifiedStaticMethods = unqualified.ToBlockFrozenDictionary(),
                    instanceMethods = instanceMethods.ToFrozenDictionary(TypeIdKeySelector.Invoke, TypeIdBlockSelector.Invoke),
                    dataTypeStaticMethods = staticMethods.ToFrozenDictionary(MultiMapKeySelector.Invoke, MultiMapBlockSelector.Invoke, StringComparer.OrdinalIgnoreCase),
                    dataTypeMembers = dataTypeMembers.ToFrozenDictionary(DataTypeMemberKeySelector.Invoke, DataTypeMemberTableSelector.Invoke, StringComparer.OrdinalIgnoreCase),
                    dataTypeByTypeId = byTypeId.ToFrozenDictionary(),
                    dataTypeByName = byName.ToFrozenDictionary(StringComparer.OrdinalIgnoreCase),
                };
                // The tag is set only when a span exists, and holds the comma-joined names of the
                // unqualified static methods.
                span?.SetTag("unqualified_static_methods", string.Join(",", new BuiltInFunctionSequence(index.unqualifiedStaticMethods, null, null, 0, null).Select(FunctionNameSelector.Instance.Invoke)));
                return index;
            }

            // The catalog's "Name:ReturnType" words of a type, as definitions; a return type is resolved through its catalog entry.
            static IEnumerable<BuiltInFunctionDefinition> Definitions(ALDataType al, string methods, Dictionary<string, ALDataType> alByName) =>
                methods.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(word => word.Split(':')).Select(p => new BuiltInFunctionDefinition(
                    p[0], al.Name + "." + p[0], p.Length > 1 ? FSharpOption<TypeDefinition>.Some(new TypeDefinitionFactory(alByName[p[1]]).Invoke(null)) : null, al.TypeId));
        }
    }
}
