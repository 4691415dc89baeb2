/*
 * Defines immutable syntax-tree value types built on the F# core library. Nested wrappers in
 * TypeDefinition each hold one case object in _obj and expose its position array through Item,
 * reading it on every access. Record structs pair an identifier with a type, an optional type or
 * annotation arguments. Each record sets its fields once in the constructor and exposes them
 * through read-only properties. VariableAccessModifier is a stateless single-case union.
 * CompilationMapping attributes record field order and case index for F# reflection, and ToString
 * prints each value with F# structured formatting.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Vallavan.Syntax;

#nullable disable warnings

public partial class TypeDefinition
{
    internal partial class TypeReportLayoutTypeCase
    {
        /// <summary>
        /// Reads item from the wrapped case object on every call rather than caching it, so the
        /// result always matches what _obj currently refers to.
        /// </summary>
        [DebuggerNonUserCode]
        public ImmutableArray<Position> Item
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj.item;
            }
        }
    }
    /// <summary>
    /// Read-only view over a TypeTestAction case. The constructor stores the reference, and Item
    /// reads that case's positions through it. If the wrapper is built with null, construction
    /// succeeds and the first Item read throws NullReferenceException.
    /// </summary>
    internal class TypeTestActionCase
    {
        /// <summary>
        /// Hidden from debugger variable windows, so inspecting a wrapper shows Item instead of the
        /// raw case object.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypeDefinition.TypeTestAction _obj;
        /// <summary>
        /// Tells the trimmer to keep TypeDefinition's public and non-public fields and properties.
        /// Members reached only through reflection, such as by F# structured printing, would
        /// otherwise be removed when this constructor is kept.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
        [DebuggerNonUserCode]
        public TypeTestActionCase(TypeDefinition.TypeTestAction obj)
        {
            this._obj = obj;
        }
        [DebuggerNonUserCode]
        public ImmutableArray<Position> Item
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj.item;
            }
        }
    }
    /// <summary>
    /// Same shape as TypeTestActionCase, but it wraps a TypeTestField case. Item returns that
    /// case's position array by reading through the stored reference.
    /// </summary>
    internal class TypeTestFieldCase
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypeDefinition.TypeTestField _obj;
        [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
        [DebuggerNonUserCode]
        public TypeTestFieldCase(TypeDefinition.TypeTestField obj)
        {
            // Stored as given with no null check, so a null argument only fails later when Item is
            // read.
            this._obj = obj;
        }
        [DebuggerNonUserCode]
        public ImmutableArray<Position> Item
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj.item;
            }
        }
    }
    /// <summary>
    /// Wraps a TypeTestFilter case. The stored reference is never reassigned after construction,
    /// but the field is internal, so code in the same assembly can replace it.
    /// </summary>
    internal class TypeTestFilterCase
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypeDefinition.TypeTestFilter _obj;
        [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
        [DebuggerNonUserCode]
        public TypeTestFilterCase(TypeDefinition.TypeTestFilter obj)
        {
            this._obj = obj;
        }
        [DebuggerNonUserCode]
        public ImmutableArray<Position> Item
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj.item;
            }
        }
    }
    /// <summary>
    /// Wraps a TypeTestPart case and exposes its positions the same way as the other case wrappers.
    /// </summary>
    internal class TypeTestPartCase
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypeDefinition.TypeTestPart _obj;
        [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
        [DebuggerNonUserCode]
        public TypeTestPartCase(TypeDefinition.TypeTestPart obj)
        {
            this._obj = obj;
        }
        [DebuggerNonUserCode]
        public ImmutableArray<Position> Item
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj.item;
            }
        }
    }
    /// <summary>
    /// Wraps a TypeRequestPage case. Item returns that page case's position array, read through
    /// _obj on each access.
    /// </summary>
    internal class TypeRequestPageCase
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypeDefinition.TypeRequestPage _obj;
        [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
        [DebuggerNonUserCode]
        public TypeRequestPageCase(TypeDefinition.TypeRequestPage obj)
        {
            this._obj = obj;
        }
        [DebuggerNonUserCode]
        public ImmutableArray<Position> Item
        {
            [DebuggerNonUserCode]
            get
            {
                return this._obj.item;
            }
        }
    }
}
/// <summary>
/// Record pairing a name with a required type. Because TypeDefinition is a class,
/// default(TypedIdentifier) has a default Identifier and a null Type.
/// </summary>
[Serializable]
[System.Diagnostics.DebuggerDisplay("{Identifier}: {Type}")]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public readonly struct TypedIdentifier
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Vallavan.Syntax.Identifier identifier;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Vallavan.Syntax.TypeDefinition type;
    /// <summary>
    /// Case index 0 places Identifier first in F# reflection and in printed output; Type follows as
    /// index 1.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public Vallavan.Syntax.Identifier Identifier
    {
        [DebuggerNonUserCode]
        get
        {
            return this.identifier;
        }
    }
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public Vallavan.Syntax.TypeDefinition Type
    {
        [DebuggerNonUserCode]
        get
        {
            return this.type;
        }
    }
    /// <summary>
    /// Stores both arguments without validation, so a null type is accepted here and only shows up
    /// when a consumer dereferences Type.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Vallavan.Syntax.TypedIdentifier))]
    public TypedIdentifier(Vallavan.Syntax.Identifier identifier, Vallavan.Syntax.TypeDefinition type)
    {
        this.identifier = identifier;
        this.type = type;
    }
    /// <summary>
    /// Formats the record with F#'s %A structured printer and the + flag. The fields appear in the
    /// order given by their CompilationMapping indices.
    /// </summary>
    public override string ToString()
    {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.TypedIdentifier, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.TypedIdentifier, string>, Microsoft.FSharp.Core.Unit, string, string, Vallavan.Syntax.TypedIdentifier>("%+A")).Invoke(this);
    }
}
/// <summary>
/// Like TypedIdentifier, but the type is a struct option, so a missing type annotation is ValueNone
/// rather than null and needs no allocation. default(OptionallyTypedIdentifier) carries ValueNone,
/// because ValueNone is the option's default value.
/// </summary>
[Serializable]
[System.Diagnostics.DebuggerDisplay("{Identifier}: {Type}")]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public readonly struct OptionallyTypedIdentifier
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Vallavan.Syntax.Identifier identifier;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Microsoft.FSharp.Core.FSharpValueOption<Vallavan.Syntax.TypeDefinition> type;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public Vallavan.Syntax.Identifier Identifier
    {
        [DebuggerNonUserCode]
        get
        {
            return this.identifier;
        }
    }
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public Microsoft.FSharp.Core.FSharpValueOption<Vallavan.Syntax.TypeDefinition> Type
    {
        [DebuggerNonUserCode]
        get
        {
            return this.type;
        }
    }
    /// <summary>
    /// Takes the option as given, so callers pass ValueNone explicitly when no type was written.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Vallavan.Syntax.OptionallyTypedIdentifier))]
    public OptionallyTypedIdentifier(Vallavan.Syntax.Identifier identifier, Microsoft.FSharp.Core.FSharpValueOption<Vallavan.Syntax.TypeDefinition> type)
    {
        this.identifier = identifier;
        this.type = type;
    }
    public override string ToString()
    {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.OptionallyTypedIdentifier, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.OptionallyTypedIdentifier, string>, Microsoft.FSharp.Core.Unit, string, string, Vallavan.Syntax.OptionallyTypedIdentifier>("%+A")).Invoke(this);
    }
}
/// <summary>
/// Annotation applied to a declaration: its name, an argument expression and the source positions
/// it spans. Arguments is a single Expression, so more than one argument has to be combined inside
/// that expression.
/// </summary>
[Serializable]
[System.Diagnostics.DebuggerDisplay("{Identifier}")]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public readonly struct Annotation
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Vallavan.Syntax.Identifier identifier;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Vallavan.Syntax.Expression arguments;
    /// <summary>
    /// In default(Annotation) this is a default ImmutableArray: reading Length or enumerating it
    /// throws, so check IsDefault before use.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly ImmutableArray<Position> positions;
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public Vallavan.Syntax.Identifier Identifier
    {
        [DebuggerNonUserCode]
        get
        {
            return this.identifier;
        }
    }
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public Vallavan.Syntax.Expression Arguments
    {
        [DebuggerNonUserCode]
        get
        {
            return this.arguments;
        }
    }
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public ImmutableArray<Position> Positions
    {
        [DebuggerNonUserCode]
        get
        {
            return this.positions;
        }
    }
    /// <summary>
    /// Copies the three values in as given. ImmutableArray is a struct wrapping an immutable array,
    /// so later changes cannot reach the stored positions.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Vallavan.Syntax.Annotation))]
    public Annotation(Vallavan.Syntax.Identifier identifier, Vallavan.Syntax.Expression arguments, ImmutableArray<Position> positions)
    {
        this.identifier = identifier;
        this.arguments = arguments;
        this.positions = positions;
    }
    /// <summary>
    /// The output includes the nested Expression, so its length grows with the size of the argument
    /// tree.
    /// </summary>
    public override string ToString()
    {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.Annotation, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.Annotation, string>, Microsoft.FSharp.Core.Unit, string, string, Vallavan.Syntax.Annotation>("%+A")).Invoke(this);
    }
}
/// <summary>
/// Single-case union with no fields. Size = 1 gives the empty struct a fixed one-byte layout. Every
/// instance is identical, so any two values compare equal.
/// </summary>
[Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1)]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public readonly struct VariableAccessModifier
{
    [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Vallavan.Syntax.VariableAccessModifier))]
    [DebuggerNonUserCode]
    public VariableAccessModifier() { }
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static Vallavan.Syntax.VariableAccessModifier Protected
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        get
        {
            return new Vallavan.Syntax.VariableAccessModifier();
        }
    }
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]

    [DebuggerNonUserCode]
    public int Tag
    {
        [DebuggerNonUserCode]
        get
        {
            return 0;
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    [DebuggerNonUserCode]

    internal object __DebugDisplay()
    {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.VariableAccessModifier, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.VariableAccessModifier, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// Prints the single case through the %+A structured formatter, so every instance produces the
    /// same text.
    /// </summary>
    public override string ToString()
    {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.VariableAccessModifier, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Vallavan.Syntax.VariableAccessModifier, string>, Microsoft.FSharp.Core.Unit, string, string, Vallavan.Syntax.VariableAccessModifier>("%+A")).Invoke(this);
    }
}
