using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax
{
  /// <summary>
  /// Collection of objects that make up all data types in the language.
  /// </summary>
  /// <remarks>
  /// Post-parsing, any meaning to column or index notation gets resolved. This requires type information,
  /// or <see cref="Table"/> for example, refers to a data type not a <see cref="Type"/> at run-time.
  ///
  /// DataType is structural and regardless of if you are dealing with a type declared by the user or internal,
  /// you will use enums to access column members, but also facilitate writing cleaner intrinsic functions
  /// and getting more value out of the type system.
  /// </remarks>
  [SealedAttribute]
  public sealed class DataTypeIndex
  {
    /// <summary>
    /// Static-initialisation progress counter. Instance and EnsureInitialized refuse to run until
    /// it reaches 8.
    /// </summary>
    internal static int InitializationStage;

    /// <summary>
    /// Built on the first read of Value; later reads return the same index.
    /// </summary>
    internal static System.Lazy<DataTypeIndex> instance;

    /// <summary>
    /// Keyed by method name only. These methods are not tied to a data type, so a lookup needs no
    /// type at all.
    /// </summary>
    internal FrozenDictionary<string, System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>> unqualifiedStaticMethods;

    /// <summary>
    /// Keyed by TypeId, then by method name. Each array holds one definition per overload of that
    /// name.
    /// </summary>
    internal FrozenDictionary<TypeId, FrozenDictionary<string, System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>>> instanceMethods;

    /// <summary>
    /// Keyed by data type name (DataType.Name), then by method name. This is not keyed by TypeId,
    /// so DataTypeStaticMethods needs the DataType itself.
    /// </summary>
    internal FrozenDictionary<string, FrozenDictionary<string, System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>>> dataTypeStaticMethods;

    /// <summary>
    /// Keyed by data type name, then by member name. HasMembers turns a TypeId into this name key
    /// before looking it up.
    /// </summary>
    internal FrozenDictionary<string, FrozenDictionary<string, DataTypeMember>> dataTypeMembers;

    /// <summary>
    /// The same data types as dataTypeByName, reached by TypeId instead of by name.
    /// </summary>
    internal FrozenDictionary<TypeId, DataType> dataTypeByTypeId;

    /// <summary>
    /// Name-keyed view. TryDataTypeMember goes through it before it touches dataTypeMembers.
    /// </summary>
    internal FrozenDictionary<string, DataType> dataTypeByName;

    /// <summary>
    /// Singleton instance for easy access
    /// </summary>
    public static DataTypeIndex Instance
    {
      get
      {
        // Below stage 8 the static fields are not ready. FailStaticInit throws rather than handing
        // out an index built too early.
        if (InitializationStage < 8)
        {
          LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }

        // The first read constructs the index. Every later read returns that same instance.
        return instance.Value;
      }
    }

    /// <summary>
    /// Pre-fetch the singleton instance.
    /// </summary>
    public static void EnsureInitialized()
    {
      // Same stage guard as Instance, so pre-fetching fails the same way before static setup has
      // finished.
      if (InitializationStage < 8)
      {
        LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
      }

      // Only the read of Value matters here. It forces construction now instead of at the first
      // lookup, and the local is discarded.
      var instance = DataTypeIndex.instance.Value;
    }

    /// <summary>
    /// Attempts to find static methods defined for a specific data type.
    /// </summary>
    /// <remarks>
    /// The return values accounts for method behavior. An "overload" is the same method definiton, but
    /// takes a different set of parameter types.
    /// </remarks>
    /// <param name="dt">The data type receiving the invocation. NOT the receiver value</param>
    /// <param name="id">Method identifier. MethodProvider only has one per overload</param>
    /// <returns>Empty array when no matching methods are found. One definition per unique overload is returned.</returns>
    public System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition> DataTypeStaticMethods(DataType dt, Identifier id)
    {
      // Two lookups: first by dt.Name, then by id.Name. A miss at either level returns Empty,
      // never a default array, so callers can enumerate or read Length without an IsDefault check.
      FrozenDictionary<string, System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>> methodMap = null;

      // Example: for a type named "T" with no entry, the result is Empty. For "T" present but no
      // method "M" under it, the result is also Empty.
      if (!dataTypeStaticMethods.TryGetValue(dt.Name, out methodMap)) { return System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>.Empty; }

      System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition> definitions = default;

      // When the name is found, the stored array is returned as is, so it holds every overload
      // registered under that name.
      return methodMap.TryGetValue(id.Name, out definitions) ? definitions : System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>.Empty;
    }

    /// <summary>
    /// Attempts to find static method defined such as
    /// a method provider that propgates through all columns,
    /// similar to .NET static methods.
    /// </summary>
    /// <returns>Empty if no methods match or nothing defined</returns>
    public System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition> UnqualifiedStaticMethods(Identifier id)
    {
      // A single lookup by id.Name. A miss gives Empty rather than the default array left in
      // values.
      System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition> values = default;

      return unqualifiedStaticMethods.TryGetValue(id.Name, out values) ? values : System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>.Empty;
    }

    /// <summary>
    /// Attempts to find static or instance method for the provided custom type.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The return values accounts for method behavior. An "overload" is the same method definiton, but
    /// takes a different set of parameter types.
    /// </para>
    /// <para>
    /// This only includes user defined methods.
    /// </para>
    /// </remarks>
    /// <param name="typeId">User defined type.</param>
    /// <param name="id">Method identifier. MethodProvider only has one per overload</param>
    /// <returns>Empty array when no matching methods are found. One definition per unique overload is returned.</returns>
    public System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition> InstanceMethods(TypeId typeId, Identifier id)
    {
      FrozenDictionary<string, System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>> methodMap = null;

      // The outer key is the TypeId itself, so a type that is known only by name is not found
      // here.
      if (!instanceMethods.TryGetValue(typeId, out methodMap)) { return System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>.Empty; }

      System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition> definitions = default;

      // Same rule as DataTypeStaticMethods: any miss yields Empty.
      return methodMap.TryGetValue(id.Name, out definitions) ? definitions : System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>.Empty;
    }

    /// <summary>
    /// Checks if the type Id is a built-in type with associated methods.
    /// </summary>
    public bool HasInstanceMethods(TypeId typeId)
    {
      // Only tests for the TypeId key. It does not look at how many methods sit under that key.
      return this.instanceMethods.ContainsKey(typeId);
    }

    /// <summary>
    /// Provides direct access to all instance methods defined for Stack Lang types.
    /// </summary>
    /// <remarks>
    /// This could be problematic because it's impossible to differentiate custom-defined
    /// methods vs. built-in methods at runtime. It would be more clear to named the method AllBuiltInTypes.
    /// However this was kept because the miss-use would only hurt the developers.
    /// </remarks>
    public FrozenDictionary<TypeId, FrozenDictionary<string, System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>>> AllInstanceMethods => instanceMethods;

    /// <summary>
    /// Provides direct access to all the static methods defined organized by Stack Lang data types.
    /// </summary>
    public FrozenDictionary<string, FrozenDictionary<string, System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>>> AllStaticMethods => dataTypeStaticMethods;

    /// <summary>
    /// Attempts to find __all__ instance methods for an object type. Any type
    /// can be passed in and it will be resolved to the data type the object
    /// represents.
    ///
    /// If <paramref name="includeAllOverloads"/> is true, each method overload
    /// is included in the return value as separate definition. There is a 1-1
    /// relationship between id and each overload since they are truly method
    /// providers in disguise.
    ///
    /// If <paramref name="includeAllOverloads"/> is false, overloads are distinct.
    /// </summary>
    public System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition> ObjectInstanceMethods(ObjectType objectType, bool includeAllOverloads)
    {
      // Object types that have no TypeId get an empty result, not an exception.
      FSharpValueOption<TypeId> idMaybe = Extensions.ToTypeId(objectType);

      if (idMaybe.IsNone) { return System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>.Empty; }

      TypeId typeId = idMaybe.Value;

      FrozenDictionary<string, System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>> methodMap = null;

      // A TypeId with no instance-method entry also yields Empty.
      if (!instanceMethods.TryGetValue(typeId, out methodMap)) { return System.Collections.Immutable.ImmutableArray<BuiltInFunctionDefinition>.Empty; }

      // Flattens the overload array of every method name into one sequence.
      IEnumerable<BuiltInFunctionDefinition> definitions = methodMap.Values.SelectMany(def => def);

      // With true, every overload is kept. With false, only the first definition seen for each Id
      // is kept. Example: A → [a1, a2] where a1 and a2 share an Id, and B → [b1]. true returns 3
      // definitions, false returns 2.
      return includeAllOverloads switch
      {
        true => definitions.ToImmutableArray(),
        false => definitions.DistinctBy(def => def.Id).ToImmutableArray()
      };
    }

    /// <summary>
    /// Finds a <see cref="DataType"/> by its name.
    /// </summary>
    /// <param name="id">Unqualified id</param>
    public FSharpOption<DataType> TryDataType(Identifier id)
    {
      IDictionary<string, DataType> dataTypeByName = this.dataTypeByName;
      string key = id.Name;

      DataType value = null;
      // A lookup by the identifier's Name only; any qualifier on the identifier is not used.
      if (dataTypeByName.TryGetValue(key, out value))
      {
        return FSharpOption<DataType>.Some(value);
      }

      // A null FSharpOption is None, so a miss reaches F# callers as None.
      return null;
    }

    /// <summary>
    /// Finds <see cref="DataType"/> by it's underlying type id.
    /// </summary>
    public FSharpOption<DataType> TryDataType(TypeId typeId)
    {
      // The local is named dataTypeByName, but it holds the TypeId-keyed map.
      IReadOnlyDictionary<TypeId, DataType> dataTypeByName = this.dataTypeByTypeId;

      DataType value = null;
      if (dataTypeByName.TryGetValue(typeId, out value))
      {
        return FSharpOption<DataType>.Some(value);
      }

      return null;
    }

    /// <summary>
    /// Resolving enum column reference. Enums currently are only created by runtime objects.
    ///
    /// <para>
    /// It cannot find methods (those are only instance methods at the moment) or struct field
    /// definitions.
    /// </para>
    /// </summary>
    public FSharpOption<DataTypeMember> TryDataTypeMember(DataType dt, string memberName)
    {
      IDictionary<string, DataType> dataTypeByName = this.dataTypeByName;
      string key = dt.Name;

      DataType value = null;
      // The data type must first be found by its own name. A DataType that is not registered
      // yields None even if members exist elsewhere.
      if (!dataTypeByName.TryGetValue(key, out value)) { return null; }

      IReadOnlyDictionary<string, FrozenDictionary<string, DataTypeMember>> dataTypeMembers = this.dataTypeMembers;
      // The member table is keyed by the stored type's Name, taken from the registered value
      // rather than from the argument.
      key = value.Name;

      FrozenDictionary<string, DataTypeMember> columnMap = null;
      // A registered type with no member table, such as one without enum columns, yields None.
      if (!dataTypeMembers.TryGetValue(key, out columnMap)) { return null; }

      DataTypeMember columnReference = null;

      // The cast only selects the read-only TryGetValue; the lookup is the same as on the frozen
      // map.
      if (((IReadOnlyDictionary<string, DataTypeMember>)columnMap).TryGetValue(memberName, out columnReference))
      {
        return FSharpOption<DataTypeMember>.Some(columnReference);
      }

      return null;
    }

    /// <summary>
    /// If this datatype has members like TABLE or OBJECT
    /// </summary>
    public bool HasMembers(TypeId typeId)
    {
      // dataTypeMembers is keyed by type name, so the TypeId is first converted with
      // TypeIdModule.typeName.
      return this.dataTypeMembers.ContainsKey(TypeIdModule.typeName(typeId));
    }

    /// <summary>
    /// Runs once, before the first use of any static member of this type.
    /// </summary>
    static DataTypeIndex()
    {
      // Resets the built-in registry's revision to 0 when this type is initialised.
      BuiltInTables.BuiltInRegistry.Revision = 0;
    }
  }
}
