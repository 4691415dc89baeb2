/*
 * Models a property value that is either an unresolved AppExpression or a concrete element of type
 * T. It groups such values per AppProperty in a read-only frozen map, and bundles a JSON-valued
 * map with named variable expressions into one directory-level record. AppPropertyValue<T> is a
 * two-case union: its tag, ordering, hashing and equality all test the case first and only then
 * look at the carried item. AppPropertyMap<T> wraps a FrozenDictionary and answers lookups, key
 * listing and an all-bound check by running a per-property predicate over its keys, while
 * DirectoryAppProps builds structural equality and hashing from its variables and its property
 * entries.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Basis.Json.Decode;

namespace Vallavan.Workspace {
  /// <summary>
  /// Two-case F# union. Expression has tag 0 and carries an AppExpression; Element has tag 1 and
  /// carries a value of type T. Outside callers create instances through NewExpression and
  /// NewElement because the constructors are internal. Members tell the cases apart by type tests,
  /// since no tag field is stored.
  /// </summary>
  [Serializable]
  [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  public abstract class AppPropertyValue<T> : global::System.IEquatable<global::Vallavan.Workspace.AppPropertyValue<T>>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Vallavan.Workspace.AppPropertyValue<T>>, global::System.IComparable, global::System.Collections.IStructuralComparable {
    /// <summary>
    /// Internal, so code outside this assembly cannot derive new cases from this type.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Workspace.AppPropertyValue<>))]
    internal AppPropertyValue() {}
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsExpression {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get { return this is global::Vallavan.Workspace.AppPropertyValue<T>.Expression; }
    }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsElement {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get { return this is global::Vallavan.Workspace.AppPropertyValue<T>.Element; }
    }
    /// <summary>
    /// <para>Returns the tag of the F# union case.</para>
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag {
      // Tag comes from the runtime type: Element gives 1 and anything else gives 0. Both CompareTo
      // overloads subtract these tags, so every Expression sorts before every Element.
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get { return (this is global::Vallavan.Workspace.AppPropertyValue<T>.Element ? 1 : 0); }
    }
    /// <summary>
    /// Backs the DebuggerDisplay attribute on this type and on both cases. It formats with
    /// FSharp.Core's %+0.8A pattern and returns the text typed as object.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::System.Runtime.CompilerServices.SpecialName()]
    internal object __DebugDisplay() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AppPropertyValue<T>, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AppPropertyValue<T>, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }
    /// <summary>
    /// <para>Returns a string representation of the union case.</para>
    /// </summary>
    public override string ToString() {
      // Prints the value with F# structured formatting (%+A), the same formatter __DebugDisplay
      // uses but without its width and precision settings.
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AppPropertyValue<T>, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AppPropertyValue<T>, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Vallavan.Workspace.AppPropertyValue<T>>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Orders first by case and then by item. A null receiver equals a null argument (0) and sorts
    /// below any value, and a null argument sorts below this (1). For example, an Expression
    /// compared with an Element gives 0 - 1 = -1. Two Expressions defer to AppExpression's
    /// structural CompareTo with F#'s generic comparer, and two Elements use F# generic comparison
    /// on T.
    /// </summary>
    public int CompareTo(global::Vallavan.Workspace.AppPropertyValue<T> obj) {
      if (this == null) {
        return obj == null ? 0 : -1;
      }
      if (obj == null) {
        return 1;
      }
      var thisTag = this.Tag;
      var objTag = obj.Tag;
      if (thisTag != objTag) {
        return thisTag - objTag;
      }
      // The tags are equal at this point, so casting obj to the same case as this matches its
      // actual case.
      if (this is Expression thisExpression) {
        var objExpression = (Expression)obj;
        return thisExpression.item.CompareTo((object)objExpression.item, LanguagePrimitives.GenericComparer);
      }
      var thisElement = (Element)this;
      var objElement = (Element)obj;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(LanguagePrimitives.GenericComparer, thisElement.item, objElement.item);
    }
    /// <summary>
    /// Casts obj directly, so an argument of another type throws InvalidCastException. A null
    /// argument reaches the typed overload and returns 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((global::Vallavan.Workspace.AppPropertyValue<T>)obj);
    }
    /// <summary>
    /// IStructuralComparable form with the same order as the typed CompareTo, except that the
    /// caller's comparer is passed down to the item comparison for both cases instead of the fixed
    /// generic comparer.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp) {
      var objTyped = ((global::Vallavan.Workspace.AppPropertyValue<T>)obj);
      if (this == null) {
        return objTyped == null ? 0 : -1;
      }
      if (objTyped == null) {
        return 1;
      }
      var thisTag = this.Tag;
      var objTag = objTyped.Tag;
      if (thisTag != objTag) {
        return thisTag - objTag;
      }
      if (this is Expression thisExpression) {
        var objExpression = (Expression)objTyped;
        return thisExpression.item.CompareTo((object)objExpression.item, comp);
      }
      var thisElement = (Element)this;
      var objElement = (Element)objTyped;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(comp, thisElement.item, objElement.item);
    }
    /// <summary>
    /// Mixes the case tag into the item's hash so the two cases hash apart. For Expression, tag 0
    /// makes both shifts 0, giving -1640531527 + itemHash. For Element, tag 1 gives (1 &lt;&lt; 6)
    /// + (1 &gt;&gt; 2) = 64 + 0, so the result is -1640531527 + itemHash + 64.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return 0;
      }
      int num;
      if (this is Expression expression) {
        num = 0;
        return -1640531527 + (expression.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      }
      var element = (Element)this;
      num = 1;
      return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<T>(comp, element.item) + ((num << 6) + (num >> 2)));
    }
    /// <summary>
    /// Fixes the comparer to F#'s GenericEqualityComparer. Being sealed, this override cannot be
    /// replaced by the cases.
    /// </summary>
    public sealed override int GetHashCode() {
      return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Equal only when both values are the same case and their items match under comp. A null
    /// receiver matches only a null argument. Expression items go through AppExpression's Equals
    /// with comp, and Element items through F# generic equality with comp.
    /// </summary>
    public bool Equals(global::Vallavan.Workspace.AppPropertyValue<T> obj, System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return obj == null;
      }
      if (obj == null || this.Tag != obj.Tag) {
        return false;
      }
      if (this is Expression thisExpression) {
        var objExpression = (Expression)obj;
        return thisExpression.item.Equals(objExpression.item, comp);
      }
      var thisElement = (Element)this;
      var objElement = (Element)obj;
      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<T>(comp, thisElement.item, objElement.item);
    }
    /// <summary>
    /// The as-cast turns null or an object of another type into null, which the pattern rejects, so
    /// both return false instead of throwing.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      switch (obj as global::Vallavan.Workspace.AppPropertyValue<T>) {
        case global::Vallavan.Workspace.AppPropertyValue<T> v:
          return this.Equals(v, comp);
        default:
          return false;
      }
    }
    /// <summary>
    /// An Element is always bound. For an Expression, the answer is the result of Block.forall
    /// applied to its Segments with DirectoryParserCache's IsBoundSegmentPredicate, using the
    /// single shared Instance on every call.
    /// </summary>
    public bool IsBound { get {
      if (this is global::Vallavan.Workspace.AppPropertyValue<T>.Element) {
        return true;
      } else {
        var value = ((global::Vallavan.Workspace.AppPropertyValue<T>.Expression)this);
        return global::Vallavan.Basis.Block.forall<global::Vallavan.Workspace.AppExpressionSegment>((global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AppExpressionSegment, bool>)global::Support.DirectoryParserCache.IsBoundSegmentPredicate.Instance, value.item.Segments);
      }
    } }
    /// <summary>
    /// Same shape as the comparer overload. Expression items use AppExpression's own Equals, and
    /// Element items use F#'s ER (equivalence-relation) generic equality.
    /// </summary>
    public bool Equals(global::Vallavan.Workspace.AppPropertyValue<T> obj) {
      if (this == null) {
        return obj == null;
      }
      if (obj == null || this.Tag != obj.Tag) {
        return false;
      }
      if (this is Expression thisExpression) {
        var objExpression = (Expression)obj;
        return thisExpression.item.Equals(objExpression.item);
      }
      var thisElement = (Element)this;
      var objElement = (Element)obj;
      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<T>(thisElement.item, objElement.item);
    }
    /// <summary>
    /// Routes through the typed Equals. Null and objects of other types return false.
    /// </summary>
    public sealed override bool Equals(object obj) {
      switch (obj as global::Vallavan.Workspace.AppPropertyValue<T>) {
        case global::Vallavan.Workspace.AppPropertyValue<T> v:
          return this.Equals(v);
        default:
          return false;
      }
    }
    /// <summary>
    /// Factory for tag 0. It stores item as given, with no validation.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    public static global::Vallavan.Workspace.AppPropertyValue<T> NewExpression(global::Vallavan.Workspace.AppExpression item) {
      return new global::Vallavan.Workspace.AppPropertyValue<T>.Expression(item);
    }
    /// <summary>
    /// Factory for tag 1. T carries no constraint, so both value and reference types fit.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
    public static global::Vallavan.Workspace.AppPropertyValue<T> NewElement(T item) {
      return new global::Vallavan.Workspace.AppPropertyValue<T>.Element(item);
    }
    /// <summary>
    /// Case holding an unresolved AppExpression. The debugger shows its field through
    /// ExpressionDebugView.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.SpecialName()]
    [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::Vallavan.Workspace.AppPropertyValue<>.ExpressionDebugView))]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Expression : global::Vallavan.Workspace.AppPropertyValue<T> {
      /// <summary>
      /// The base class reads this field directly for comparison, hashing and equality, and Item
      /// exposes it publicly.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Vallavan.Workspace.AppExpression item;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Workspace.AppPropertyValue<>))]
      internal Expression(global::Vallavan.Workspace.AppExpression item) {
        this.item = item;
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode()]
      public global::Vallavan.Workspace.AppExpression Item {
        [global::System.Diagnostics.DebuggerNonUserCode()]
        get {
          return item;
        }
      }
    }
    /// <summary>
    /// Case holding a resolved value of T. The debugger shows its field through ElementDebugView.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.SpecialName()]
    [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::Vallavan.Workspace.AppPropertyValue<>.ElementDebugView))]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Element : global::Vallavan.Workspace.AppPropertyValue<T> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly T item;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Workspace.AppPropertyValue<>))]
      internal Element(T item) {
        this.item = item;
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode()]
      public T Item {
        [global::System.Diagnostics.DebuggerNonUserCode()]
        get {
          return item;
        }
      }
    }
    /// <summary>
    /// Debugger proxy named by Expression's DebuggerTypeProxy. It only reads the wrapped case's
    /// item.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName()]
    internal class ExpressionDebugView {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Vallavan.Workspace.AppPropertyValue<T>.Expression _obj;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Workspace.AppPropertyValue<>))]
      public ExpressionDebugView(global::Vallavan.Workspace.AppPropertyValue<T>.Expression obj) {
        _obj = (obj);
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode()]
      public global::Vallavan.Workspace.AppExpression Item {
        [global::System.Diagnostics.DebuggerNonUserCode()]
        get {
          return this._obj.item;
        }
      }
    }
    /// <summary>
    /// Debugger proxy named by Element's DebuggerTypeProxy. It only reads the wrapped case's item.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName()]
    internal class ElementDebugView {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Vallavan.Workspace.AppPropertyValue<T>.Element _obj;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Workspace.AppPropertyValue<>))]
      public ElementDebugView(global::Vallavan.Workspace.AppPropertyValue<T>.Element obj) {
        _obj = (obj);
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode()]
      public T Item {
        [global::System.Diagnostics.DebuggerNonUserCode()]
        get {
          return this._obj.item;
        }
      }
    }
  }
  /// <summary>
  /// Read-only mapping from AppProperty to AppPropertyValue&lt;T&gt;, backed by a FrozenDictionary
  /// whose contents cannot change after construction. As a readonly struct, every copy holds the
  /// same dictionary reference. default(AppPropertyMap&lt;T&gt;) leaves entries null, so Count,
  /// Properties and lookups need a map built by the constructor or by Empty.
  /// </summary>
  [global::Microsoft.FSharp.Core.Struct()]
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public readonly struct AppPropertyMap<T> : global::System.IEquatable<global::Vallavan.Workspace.AppPropertyMap<T>>, global::System.Collections.IStructuralEquatable {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::System.Collections.Frozen.FrozenDictionary<global::Vallavan.Workspace.AppProperty, global::Vallavan.Workspace.AppPropertyValue<T>> entries;
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public global::System.Collections.Frozen.FrozenDictionary<global::Vallavan.Workspace.AppProperty, global::Vallavan.Workspace.AppPropertyValue<T>> Map { [global::System.Diagnostics.DebuggerNonUserCode()] get { return entries; } }
    /// <summary>
    /// Stores the dictionary reference as given, with no copy or null check.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Workspace.AppPropertyMap<>))]
    public AppPropertyMap(global::System.Collections.Frozen.FrozenDictionary<global::Vallavan.Workspace.AppProperty, global::Vallavan.Workspace.AppPropertyValue<T>> map) {
      entries = map;
    }
    public override string ToString() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AppPropertyMap<T>, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AppPropertyMap<T>, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Vallavan.Workspace.AppPropertyMap<T>>("%+A")).Invoke(this);
    }
    /// <summary>
    /// The hash depends only on entries: the shifts of 0 add nothing, so the result is -1640531527
    /// plus the F# structural hash of the dictionary under comp.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      return -1640531527 + ((((0 << 6) + (0 >> 2)) + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.entries)));
    }
    public override int GetHashCode() {
      return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// A struct receiver cannot be null. Equality is F# generic equality on the two dictionaries
    /// under comp.
    /// </summary>
    public bool Equals(global::Vallavan.Workspace.AppPropertyMap<T> obj, System.Collections.IEqualityComparer comp) {
      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.entries, obj.entries);
    }
    /// <summary>
    /// Only a boxed AppPropertyMap&lt;T&gt; with the same T matches the pattern. Null and any other
    /// type return false.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      switch (obj) {
        case global::Vallavan.Workspace.AppPropertyMap<T> v:
          return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.entries, v.entries);
        default:
          return false;
      }
    }
    /// <summary>
    /// Builds a new wrapper around the shared FrozenDictionary.Empty on each call. Its Count is 0,
    /// and IsBound is true because ForAll holds over no keys.
    /// </summary>
    public static global::Vallavan.Workspace.AppPropertyMap<T> Empty { get {
      return new global::Vallavan.Workspace.AppPropertyMap<T>(global::System.Collections.Frozen.FrozenDictionary<global::Vallavan.Workspace.AppProperty, global::Vallavan.Workspace.AppPropertyValue<T>>.Empty);
    } }
    public int Count { get {
      return this.entries.Count;
    } }
    /// <summary>
    /// True when PropertyBoundPredicate&lt;T&gt;, built around this map, holds for every key. The
    /// check runs through F#'s Seq.forall, which stops at the first false and returns true for an
    /// empty map.
    /// </summary>
    public bool IsBound { get {
      var properties = this.Properties;
      return global::Microsoft.FSharp.Collections.SeqModule.ForAll<global::Vallavan.Workspace.AppProperty>((global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.AppProperty, bool>)new global::Support.DirectoryParserCache.PropertyBoundPredicate<T>(this), properties);
    } }
    /// <summary>
    /// The frozen dictionary's Keys already come as an ImmutableArray and are returned without
    /// further conversion.
    /// </summary>
    public global::System.Collections.Immutable.ImmutableArray<global::Vallavan.Workspace.AppProperty> Properties{ get {
      return this.entries.Keys;
    } }
    public bool ContainsKey(global::Vallavan.Workspace.AppProperty property) {
      return this.entries.ContainsKey(property);
    }
    /// <summary>
    /// A hit becomes Some value, and a miss returns null, which F# reads as None.
    /// </summary>
    public global::Microsoft.FSharp.Core.FSharpOption<global::Vallavan.Workspace.AppPropertyValue<T>> TryFind(global::Vallavan.Workspace.AppProperty property) {
      global::Vallavan.Workspace.AppPropertyValue<T> value = null;
      return (this.entries.TryGetValue(property, out value) ? global::Microsoft.FSharp.Core.FSharpOption<global::Vallavan.Workspace.AppPropertyValue<T>>.Some(value) : null);
    }
    /// <summary>
    /// Compares only the dictionaries, using F#'s ER generic equality.
    /// </summary>
    public bool Equals(global::Vallavan.Workspace.AppPropertyMap<T> obj) {
      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.entries, obj.entries);
    }
    /// <summary>
    /// Only a boxed AppPropertyMap&lt;T&gt; compares its dictionaries. Null and any other type
    /// return false.
    /// </summary>
    public override bool Equals(object obj) {
      switch (obj) {
        case global::Vallavan.Workspace.AppPropertyMap<T> v:
          return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.entries, v.entries);
        default:
          return false;
      }
    }
  }
  /// <summary>
  /// <para>Compile-time evaluated global state (properties plus variables), at the directory level.</para>
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class DirectoryAppProps : global::System.IEquatable<global::Vallavan.Workspace.DirectoryAppProps>, global::System.Collections.IStructuralEquatable {
    /// <summary>
    /// Maps a variable name to its expression. The members below compare and hash it as a whole.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::System.Collections.Immutable.ImmutableDictionary<string, global::Vallavan.Workspace.AppExpression> variableMap;
    /// <summary>
    /// Property values whose resolved form is a JsonElement, keyed by AppProperty.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::Vallavan.Workspace.AppPropertyMap<global::System.Text.Json.JsonElement> propertyMap;
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public global::System.Collections.Immutable.ImmutableDictionary<string, global::Vallavan.Workspace.AppExpression> Variables { [global::System.Diagnostics.DebuggerNonUserCode()] get { return variableMap; } }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public global::Vallavan.Workspace.AppPropertyMap<global::System.Text.Json.JsonElement> Properties { [global::System.Diagnostics.DebuggerNonUserCode()] get { return propertyMap; } }
    /// <summary>
    /// Stores both arguments as given, with no copying and no null checks.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Vallavan.Workspace.DirectoryAppProps))]
    public DirectoryAppProps(global::System.Collections.Immutable.ImmutableDictionary<string, global::Vallavan.Workspace.AppExpression> variables, global::Vallavan.Workspace.AppPropertyMap<global::System.Text.Json.JsonElement> properties) {
      variableMap = variables;
      propertyMap = properties;
    }
    public override string ToString() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.DirectoryAppProps, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Vallavan.Workspace.DirectoryAppProps, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Folds propertyMap's hash in first, then variableMap's. Starting from num = 0, the first step
    /// gives h1 = -1640531527 + propertyHash. The second gives -1640531527 + (h1 &lt;&lt; 6) + (h1
    /// &gt;&gt; 2) + variablesHash, so swapping the two fields would change the result.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return 0;
      } else {
        var num = 0;
        num = -1640531527 + ((((-1640531527 + ((((num << 6) + (num >> 2)) + this.propertyMap.GetHashCode(comp)))) << 6) + (((-1640531527 + ((((num << 6) + (num >> 2)) + this.propertyMap.GetHashCode(comp)))) >> 2)) + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.variableMap)));
        return num;
      }
    }
    public sealed override int GetHashCode() {
      return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Compares variables first and only then property entries, each with F# generic equality under
    /// comp, so a variable mismatch skips the property comparison. Properties are compared through
    /// their entries field, which is the same test AppPropertyMap's comparer-based Equals performs.
    /// </summary>
    public bool Equals(global::Vallavan.Workspace.DirectoryAppProps obj, System.Collections.IEqualityComparer comp) {
      return this != null ? obj != null ? global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.variableMap, obj.variableMap) ? global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.propertyMap.entries, obj.propertyMap.entries) : false : false : (obj == null);
    }
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      switch (obj as global::Vallavan.Workspace.DirectoryAppProps) {
        case global::Vallavan.Workspace.DirectoryAppProps v:
          return this.Equals(v, comp);
        default:
          return false;
      }
    }
    /// <summary>
    /// Same order as the comparer overload, using F#'s ER generic equality on both fields. A null
    /// receiver matches only a null argument.
    /// </summary>
    public bool Equals(global::Vallavan.Workspace.DirectoryAppProps obj) {
      return this != null ? obj != null ? global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.variableMap, obj.variableMap) ? global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.propertyMap.entries, obj.propertyMap.entries) : false : false : (obj == null);
    }
    /// <summary>
    /// Routes through the typed Equals. Null and objects of other types return false.
    /// </summary>
    public sealed override bool Equals(object obj) {
      switch (obj as global::Vallavan.Workspace.DirectoryAppProps) {
        case global::Vallavan.Workspace.DirectoryAppProps v:
          return this.Equals(v);
        default:
          return false;
      }
    }
  }
}
