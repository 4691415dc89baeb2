/*
 * Collects built-in data type members, static and instance methods, and field-argument record
 * functions into lookup tables, then turns them into frozen, case-insensitive dictionaries. The
 * Add helpers fill mutable dictionaries keyed by type name or TypeId, and create each inner
 * case-insensitive map the first time a key is seen. The key and value selector classes take
 * exactly those mutable entries and return frozen forms of them. The static constructor sets up a
 * lazily built DataTypeIndex and freezes the field-argument function names into a lookup.
 * BuiltInFunctionSequence flattens a frozen name-to-block map into one stream of definitions, and
 * DataAccessModeResolver sorts record method names into read, modify or delete access.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using Vallavan.Basis;
using Vallavan.Syntax;

namespace BuiltInTables
{
    internal static partial class BuiltInRegistry
    {
        /// <summary>
        /// Frozen, case-insensitive copy of BuiltInFunction.FieldArgumentFunctions, taken once at
        /// the end of the static constructor; entries added to the source afterwards do not show up
        /// here.
        /// </summary>
        internal static readonly FrozenDictionary<string, FieldArgumentTableFunction> FieldArgumentFunctionLookup;
        internal static readonly Dictionary<string, FieldArgumentTableFunction> FieldArgumentFunctionStaging;
        internal static int Revision;

        /// <summary>
        /// Files a member under its data type's name. The inner map compares member names with
        /// OrdinalIgnoreCase, so "Count" and "COUNT" on the same type collide.
        /// </summary>
        internal static void AddDataTypeMember(Dictionary<string, Dictionary<string, DataTypeMember>> dataTypeMembers, DataType dt, DataTypeMember dtm)
        {
            if (!dataTypeMembers.ContainsKey(dt.Name))
            {
                // The outer dictionary uses whatever comparer the caller gave it, but each
                // per-type map is created case-insensitive here on first use.
                dataTypeMembers.Add(dt.Name, new Dictionary<string, DataTypeMember>(StringComparer.OrdinalIgnoreCase));
            }
            // Dictionary.Add throws ArgumentException when the type already has a member of that
            // name in any casing, so a duplicate registration fails loudly instead of overwriting.
            dataTypeMembers[dt.Name].Add(dtm.Name, dtm);
        }

        /// <summary>
        /// Registers a static function under its type, and for six specific types also under its
        /// bare name in unqualifiedStaticMethods, so both maps must be passed in together.
        /// </summary>
        internal static void AddDataTypeStaticMethod(Dictionary<string, IMultiMap<string, BuiltInFunctionDefinition>> dataTypeStaticMethods, IMultiMap<string, BuiltInFunctionDefinition> unqualifiedStaticMethods, DataType dt, BuiltInFunctionDefinition sf)
        {
            if (!dataTypeStaticMethods.ContainsKey(dt.Name))
            {
                dataTypeStaticMethods.Add(dt.Name, new MultiMap<string, BuiltInFunctionDefinition>(StringComparer.OrdinalIgnoreCase));
            }
            IMultiMap<string, BuiltInFunctionDefinition> staticMethodMap = dataTypeStaticMethods[dt.Name];
            staticMethodMap.Add(sf.Name, sf);
            string typeName = dt.Name;
            // The type name test is case-insensitive; for example a type named "System" matches
            // "SYSTEM" and its function goes into both maps, while "Record" goes only into the
            // per-type map.
            if (string.Equals("DATABASE", typeName, StringComparison.OrdinalIgnoreCase)
                || string.Equals("DIALOG", typeName, StringComparison.OrdinalIgnoreCase)
                || string.Equals("FILE", typeName, StringComparison.OrdinalIgnoreCase)
                || string.Equals("SESSION", typeName, StringComparison.OrdinalIgnoreCase)
                || string.Equals("SYSTEM", typeName, StringComparison.OrdinalIgnoreCase)
                || string.Equals("TEXT", typeName, StringComparison.OrdinalIgnoreCase))
            {
                unqualifiedStaticMethods.Add(sf.Name, sf);
            }
        }

        /// <summary>
        /// Registers an instance method under its TypeId and also collects it in
        /// developerInstanceGenericReturn when its declared return type is generic.
        /// </summary>
        internal static void AddInstanceMethod(Dictionary<TypeId, IMultiMap<string, BuiltInFunctionDefinition>> instanceMethods, List<BuiltInFunctionDefinition> developerInstanceGenericReturn, TypeId typeId, BuiltInFunctionDefinition sf)
        {
            if (!instanceMethods.ContainsKey(typeId))
            {
                instanceMethods.Add(typeId, new MultiMap<string, BuiltInFunctionDefinition>(StringComparer.OrdinalIgnoreCase));
            }
            IMultiMap<string, BuiltInFunctionDefinition> instanceMethodMap = instanceMethods[typeId];
            instanceMethodMap.Add(sf.Name, sf);
            // An FSharpOption of null is None, so the null check skips functions that declare no
            // return type before Value is read.
            FSharpOption<TypeDefinition> returnType = sf.ReturnType;
            if (returnType != null && Vallavan.Syntax.Extensions.IsGeneric(returnType.Value))
            {
                developerInstanceGenericReturn.Add(sf);
            }
        }

        /// <summary>
        /// Order matters here: the lazy index factory is installed first, then all field-argument
        /// names are added, and the freeze at the end runs only after the last Add so the snapshot
        /// holds every one of them.
        /// </summary>
        static BuiltInRegistry()
        {
            Trace<DataTypeIndex> trace = new Trace<DataTypeIndex>(PrismActivitySources.activitySource);
            // LazyExtensions.Create wraps the factory in an F# Lazy, so the index is built on the
            // first request for its Value and not while this constructor runs.
            DataTypeIndex.instance = Microsoft.FSharp.Control.LazyExtensions.Create<DataTypeIndex>(new DataTypeIndexFactory(trace));
            DataTypeIndex.InitializationStage = 8;
            // Created empty and case-insensitive.
            FieldArgumentFunctionStaging = new Dictionary<string, FieldArgumentTableFunction>(StringComparer.OrdinalIgnoreCase);
            // These 21 names are record functions whose arguments are table fields;
            // BuiltInFunction.FieldArgumentFunctions receives them, and the line at the end
            // freezes it.
            BuiltInFunction.FieldArgumentFunctions.Add("CALCFIELDS", FieldArgumentTableFunction.CALCFIELDS);
            BuiltInFunction.FieldArgumentFunctions.Add("CALCSUMS", FieldArgumentTableFunction.CALCSUMS);
            BuiltInFunction.FieldArgumentFunctions.Add("COPYFILTER", FieldArgumentTableFunction.COPYFILTER);
            BuiltInFunction.FieldArgumentFunctions.Add("FIELDACTIVE", FieldArgumentTableFunction.FIELDACTIVE);
            BuiltInFunction.FieldArgumentFunctions.Add("FIELDCAPTION", FieldArgumentTableFunction.FIELDCAPTION);
            BuiltInFunction.FieldArgumentFunctions.Add("FIELDERROR", FieldArgumentTableFunction.FIELDERROR);
            BuiltInFunction.FieldArgumentFunctions.Add("FIELDNAME", FieldArgumentTableFunction.FIELDNAME);
            BuiltInFunction.FieldArgumentFunctions.Add("FIELDNO", FieldArgumentTableFunction.FIELDNO);
            BuiltInFunction.FieldArgumentFunctions.Add("GETASCENDING", FieldArgumentTableFunction.GETASCENDING);
            BuiltInFunction.FieldArgumentFunctions.Add("GETFILTER", FieldArgumentTableFunction.GETFILTER);
            BuiltInFunction.FieldArgumentFunctions.Add("GETRANGEMAX", FieldArgumentTableFunction.GETRANGEMAX);
            BuiltInFunction.FieldArgumentFunctions.Add("GETRANGEMIN", FieldArgumentTableFunction.GETRANGEMIN);
            BuiltInFunction.FieldArgumentFunctions.Add("MODIFYALL", FieldArgumentTableFunction.MODIFYALL);
            BuiltInFunction.FieldArgumentFunctions.Add("RELATION", FieldArgumentTableFunction.RELATION);
            BuiltInFunction.FieldArgumentFunctions.Add("SETASCENDING", FieldArgumentTableFunction.SETASCENDING);
            BuiltInFunction.FieldArgumentFunctions.Add("SETAUTOCALCFIELDS", FieldArgumentTableFunction.SETAUTOCALCFIELDS);
            BuiltInFunction.FieldArgumentFunctions.Add("SETCURRENTKEY", FieldArgumentTableFunction.SETCURRENTKEY);
            BuiltInFunction.FieldArgumentFunctions.Add("SETFILTER", FieldArgumentTableFunction.SETFILTER);
            BuiltInFunction.FieldArgumentFunctions.Add("SETRANGE", FieldArgumentTableFunction.SETRANGE);
            BuiltInFunction.FieldArgumentFunctions.Add("TESTFIELD", FieldArgumentTableFunction.TESTFIELD);
            BuiltInFunction.FieldArgumentFunctions.Add("VALIDATE", FieldArgumentTableFunction.VALIDATE);
            // ToFrozenDictionary copies the entries into an immutable table with an
            // OrdinalIgnoreCase comparer, so a lookup of "setrange" finds SETRANGE.
            FieldArgumentFunctionLookup = FrozenDictionary.ToFrozenDictionary<string, FieldArgumentTableFunction>(BuiltInFunction.FieldArgumentFunctions, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// F# predicate that returns false only for a data type named "String" in any casing, and
        /// true for every other type; use the shared Instance.
        /// </summary>
        internal sealed class NotStringDataTypeFilter : FSharpFunc<ALDataType, bool>
        {
            internal NotStringDataTypeFilter() { }

            public override bool Invoke(ALDataType dt)
            {
                string typeName = dt.Name;
                if (string.Equals("String", typeName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                return true;
            }

            internal static readonly NotStringDataTypeFilter Instance = new NotStringDataTypeFilter();
        }

        /// <summary>
        /// Defers the TypeDefinition lookup for one ALDataType until it is invoked. Each Invoke
        /// calls ResolveTypeDefinition by name again, because this class keeps no cached result.
        /// </summary>
        internal sealed class TypeDefinitionFactory : FSharpFunc<Unit, TypeDefinition>
        {
            public ALDataType alDataType;

            internal TypeDefinitionFactory(ALDataType alDataType)
            {
                this.alDataType = alDataType;
            }

            public override TypeDefinition Invoke(Unit unitVar)
            {
                return BuiltInFunction.ResolveTypeDefinition(alDataType.Name);
            }
        }

        /// <summary>
        /// Returns the type name from a member staging entry, as the key for building a frozen
        /// per-type table.
        /// </summary>
        internal static class DataTypeMemberKeySelector
        {
            internal static string Invoke(KeyValuePair<string, Dictionary<string, DataTypeMember>> kv)
            {
                return kv.Key;
            }
        }

        internal static class DataTypeMemberTableSelector
        {
            /// <summary>
            /// Freezes one type's member map with an OrdinalIgnoreCase comparer, so member lookups
            /// in the result stay case-insensitive.
            /// </summary>
            internal static FrozenDictionary<string, DataTypeMember> Invoke(KeyValuePair<string, Dictionary<string, DataTypeMember>> kv)
            {
                return FrozenDictionary.ToFrozenDictionary<string, DataTypeMember>(kv.Value, StringComparer.OrdinalIgnoreCase);
            }
        }

        internal static class MultiMapKeySelector
        {
            internal static string Invoke(KeyValuePair<string, IMultiMap<string, BuiltInFunctionDefinition>> kv)
            {
                return kv.Key;
            }
        }

        internal static class MultiMapBlockSelector
        {
            /// <summary>
            /// Turns one type's static-method multimap into a frozen dictionary from function name
            /// to an ImmutableArray of definitions.
            /// </summary>
            internal static FrozenDictionary<string, ImmutableArray<BuiltInFunctionDefinition>> Invoke(KeyValuePair<string, IMultiMap<string, BuiltInFunctionDefinition>> kv)
            {
                return ((IReadOnlyMultiMap<string, BuiltInFunctionDefinition>)kv.Value).ToBlockFrozenDictionary();
            }
        }

        internal static class TypeIdKeySelector
        {
            internal static TypeId Invoke(KeyValuePair<TypeId, IMultiMap<string, BuiltInFunctionDefinition>> kv)
            {
                return kv.Key;
            }
        }

        internal static class TypeIdBlockSelector
        {
            /// <summary>
            /// Same conversion as MultiMapBlockSelector, but for entries keyed by TypeId, which
            /// come from the instance-method map.
            /// </summary>
            internal static FrozenDictionary<string, ImmutableArray<BuiltInFunctionDefinition>> Invoke(KeyValuePair<TypeId, IMultiMap<string, BuiltInFunctionDefinition>> kv)
            {
                return ((IReadOnlyMultiMap<string, BuiltInFunctionDefinition>)kv.Value).ToBlockFrozenDictionary();
            }
        }

        internal sealed partial class DataTypeIndexFactory : FSharpFunc<Unit, DataTypeIndex>
        {
            /// <summary>
            /// Kept so the DataTypeIndex build can use this trace when the lazy value is forced.
            /// </summary>
            public Trace<DataTypeIndex> trace;

            internal DataTypeIndexFactory(Trace<DataTypeIndex> trace)
            {
                this.trace = trace;
            }
        }

        /// <summary>
        /// Enumerates every definition in every ImmutableArray block of map.Values, in the frozen
        /// dictionary's value order, as one flat sequence. State 0 means not started, 2 means a
        /// block's enumerator was just opened, 3 means items are coming from the current block, 1
        /// means that enumerator is closed between blocks, and 4 means finished.
        /// </summary>
        internal sealed class BuiltInFunctionSequence : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<BuiltInFunctionDefinition>
        {
            public FrozenDictionary<string, ImmutableArray<BuiltInFunctionDefinition>> map;
            public IEnumerator<ImmutableArray<BuiltInFunctionDefinition>> outerEnumerator;
            public IEnumerator<BuiltInFunctionDefinition> innerEnumerator;
            public int State;
            public BuiltInFunctionDefinition current;

            public BuiltInFunctionSequence(FrozenDictionary<string, ImmutableArray<BuiltInFunctionDefinition>> map, IEnumerator<ImmutableArray<BuiltInFunctionDefinition>> outerEnumerator, IEnumerator<BuiltInFunctionDefinition> innerEnumerator, int State, BuiltInFunctionDefinition current)
            {
                this.map = map;
                this.outerEnumerator = outerEnumerator;
                this.innerEnumerator = innerEnumerator;
                this.State = State;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 with current set to the next definition, or 0 when no items remain; it
            /// never assigns next, so it never hands over to another sequence.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<BuiltInFunctionDefinition> next)
            {
                int entryState = State;
                // Once finished, every further call just reports the end again.
                if (entryState == 4)
                {
                    current = null;
                    return 0;
                }
                // Resumes inside the current block; only when that block is exhausted does control
                // fall through to close it and move to the next block.
                if (entryState == 3 && innerEnumerator.MoveNext())
                {
                    current = innerEnumerator.Current;
                    return 1;
                }
                // Closes the spent inner enumerator before the outer loop advances, so at most one
                // inner enumerator is open at a time.
                if (entryState == 2 || entryState == 3)
                {
                    State = 1;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<BuiltInFunctionDefinition>>(innerEnumerator);
                    innerEnumerator = null;
                }
                else if (entryState != 1)
                {
                    // First call, from state 0: open the enumerator over the map's blocks.
                    outerEnumerator = ((IEnumerable<ImmutableArray<BuiltInFunctionDefinition>>)map.Values).GetEnumerator();
                    State = 1;
                }
                if (entryState != 1)
                {
                    while (outerEnumerator.MoveNext())
                    {
                        ImmutableArray<BuiltInFunctionDefinition> block = outerEnumerator.Current;
                        innerEnumerator = ((IEnumerable<BuiltInFunctionDefinition>)block).GetEnumerator();
                        State = 2;
                        // An empty block yields nothing: its enumerator is disposed right away and
                        // the loop tries the next block. For blocks of sizes 0, 2 and 1, the
                        // output is those three definitions in order.
                        if (innerEnumerator.MoveNext())
                        {
                            State = 3;
                            current = innerEnumerator.Current;
                            return 1;
                        }
                        State = 1;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<BuiltInFunctionDefinition>>(innerEnumerator);
                        innerEnumerator = null;
                    }
                }
                // All blocks are consumed, so the outer enumerator is disposed and the sequence
                // ends in state 4.
                State = 4;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<ImmutableArray<BuiltInFunctionDefinition>>>(outerEnumerator);
                outerEnumerator = null;
                current = null;
                return 0;
            }

            /// <summary>
            /// Disposes any open enumerators when iteration stops early, and rethrows the last
            /// exception only after both have been handled.
            /// </summary>
            public override void Close()
            {
                Exception error = null;
                while (State != 4)
                {
                    try
                    {
                        if (State != 0)
                        {
                            // State is changed before each Dispose so that a throwing Dispose does
                            // not repeat. For example, from state 3, if disposing the inner
                            // enumerator throws, the next loop pass sees state 1, disposes only
                            // the outer enumerator, reaches 4 and then rethrows.
                            if (State != 1)
                            {
                                State = 1;
                                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<BuiltInFunctionDefinition>>(innerEnumerator);
                            }
                            State = 4;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<ImmutableArray<BuiltInFunctionDefinition>>>(outerEnumerator);
                        }
                        // From state 0 nothing was opened, so only the state and current are
                        // reset.
                        State = 4;
                        current = null;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                {
                    throw error;
                }
            }

            /// <summary>
            /// True only in states 1 to 3, while an enumerator may still be open and Close has work
            /// to do.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (State)
                    {
                        case 0:
                        case 4:
                            return false;
                        default:
                            return true;
                    }
                }
            }

            public override BuiltInFunctionDefinition LastGenerated
            {
                get { return current; }
            }

            /// <summary>
            /// Each new enumeration starts at state 0 over the same map, with no enumerators of its
            /// own yet, so separate enumerations do not share progress.
            /// </summary>
            public override IEnumerator<BuiltInFunctionDefinition> GetFreshEnumerator()
            {
                return new BuiltInFunctionSequence(map, null, null, 0, null);
            }
        }

        /// <summary>
        /// F# function that projects a definition to its Name; the single shared Instance is used.
        /// </summary>
        internal sealed class FunctionNameSelector : FSharpFunc<BuiltInFunctionDefinition, string>
        {
            internal FunctionNameSelector() { }

            public override string Invoke(BuiltInFunctionDefinition fd)
            {
                return fd.Name;
            }

            internal static readonly FunctionNameSelector Instance = new FunctionNameSelector();
        }
    }

    internal static class DataAccessModeResolver
    {
        /// <summary>
        /// Sorts record method names case-insensitively by the data access they need: the FIND
        /// methods read, MODIFY and MODIFYALL modify, and DELETE, DELETEALL and TRUNCATE delete.
        /// </summary>
        internal static FSharpOption<Rimd> GetAccessKind(string matchValue, Unit unitVar)
        {
            if (string.Equals("FINDFIRST", matchValue, StringComparison.OrdinalIgnoreCase)) { return FSharpOption<Rimd>.Some(Rimd.Read); }
            if (string.Equals("FINDLAST", matchValue, StringComparison.OrdinalIgnoreCase)) { return FSharpOption<Rimd>.Some(Rimd.Read); }
            if (string.Equals("FINDSET", matchValue, StringComparison.OrdinalIgnoreCase)) { return FSharpOption<Rimd>.Some(Rimd.Read); }
            if (string.Equals("MODIFY", matchValue, StringComparison.OrdinalIgnoreCase)) { return FSharpOption<Rimd>.Some(Rimd.Modify); }
            if (string.Equals("MODIFYALL", matchValue, StringComparison.OrdinalIgnoreCase)) { return FSharpOption<Rimd>.Some(Rimd.Modify); }
            if (string.Equals("DELETE", matchValue, StringComparison.OrdinalIgnoreCase)) { return FSharpOption<Rimd>.Some(Rimd.Delete); }
            if (string.Equals("DELETEALL", matchValue, StringComparison.OrdinalIgnoreCase)) { return FSharpOption<Rimd>.Some(Rimd.Delete); }
            if (string.Equals("TRUNCATE", matchValue, StringComparison.OrdinalIgnoreCase)) { return FSharpOption<Rimd>.Some(Rimd.Delete); }
            // Null is the F# None, so any other name, for example "GET" or "INSERT", reports no
            // access kind.
            return null;
        }
    }
}
