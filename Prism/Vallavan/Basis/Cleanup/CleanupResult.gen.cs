/*
 * Represents the outcome of a cleanup as an F# union: either one shared Success value, or a
 * Failure carrying a list of pairs of a T value and an exception. The base constructor is
 * internal, so code outside this assembly cannot add cases. Callers tell the cases apart by
 * IsSuccess, IsFailure, Tag or a type test. Equality and hashing are structural: the cases must
 * match, two Failures compare their lists, and Success values are all equal. Two nested view
 * classes act as debugger proxies for the cases.
 */
namespace Vallavan.Basis.Cleanup;

#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Reflection;

[global::System.Serializable]
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
[global::Microsoft.FSharp.Core.RequireQualifiedAccess]
[global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public abstract class CleanupResult<T> : global::System.IEquatable<CleanupResult<T>>, global::System.Collections.IStructuralEquatable
{
  /// <summary>
  /// The single Success instance; the Success property always returns it, so Success values are
  /// also reference-equal.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly CleanupResult<T> _unique_Success = new _Success();

  /// <summary>
  /// Internal, so code outside this assembly cannot derive new cases. DynamicDependency tells the
  /// trimmer to keep the listed members of CleanupResult&lt;&gt;.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CleanupResult<>))]
  [global::System.Diagnostics.DebuggerNonUserCode]
  internal CleanupResult()
  {
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public static CleanupResult<T> Success
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    get
    {
      return _unique_Success;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsSuccess
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this is _Success; }
  }

  /// <summary>
  /// Every call allocates a new Failure and stores the list as given, so an empty list still yields
  /// a result whose IsFailure is true.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
  [global::System.Diagnostics.DebuggerNonUserCode]
  public static CleanupResult<T> NewFailure(FSharpList<global::System.Tuple<T, global::System.Exception>> item)
  {
    return new Failure(item);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsFailure
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get { return this is Failure; }
  }

  /// <summary>
  /// Failure gives 1 and any other instance gives 0, which is Success's case number.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public int Tag
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      if (this is Failure) return 1;
      return 0;
    }
  }

  [global::System.Runtime.CompilerServices.SpecialName]
  [global::System.Diagnostics.DebuggerNonUserCode]
  internal object __DebugDisplay()
  {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<CleanupResult<T>, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
  }

  public override string ToString()
  {
    // Renders with F# %A structured formatting, so a Failure prints its list of pairs.
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<CleanupResult<T>, string>, global::Microsoft.FSharp.Core.Unit, string, string, CleanupResult<T>>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Success falls to the last arm and hashes to 0. A Failure adds the constant and 64 to the
  /// list's hash under comp (1 &lt;&lt; 6 is 64 and 1 &gt;&gt; 2 is 0), wrapping around in the
  /// default unchecked context. For example, a list whose hash is 0 gives -1640531463.
  /// </summary>
  public int GetHashCode(global::System.Collections.IEqualityComparer comp) => this switch
  {
    null => 0,
    Failure i0 => -1640531527 + (i0.item.GetHashCode(comp) + ((1 << 6) + (1 >> 2))),
    var _ => this is Failure ? 1 : 0,
  };

  /// <summary>
  /// Delegates to the comparer overload with F#'s generic equality comparer, so the list is hashed
  /// structurally.
  /// </summary>
  public sealed override int GetHashCode() => GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

  /// <summary>
  /// The arms run in order. A null obj is unequal, and differing cases are unequal. Two Failures
  /// compare their lists through comp. The only pair left, two Success values, is equal.
  /// </summary>
  public bool Equals(CleanupResult<T> obj, global::System.Collections.IEqualityComparer comp) => (this, obj) switch
  {
    (null, var _) => obj is null,
    var _ when obj is null => false,
    var _ when (this is Failure ? 1 : 0) != (obj is Failure ? 1 : 0) => false,
    (Failure i0, Failure i1) => i0.item.Equals(i1.item, comp),
    var _ => true,
  };

  /// <summary>
  /// as yields null for any object that is not a CleanupResult&lt;T&gt;, so such an argument
  /// reaches the null arm and returns false.
  /// </summary>
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) => this.Equals(obj as CleanupResult<T>, comp);

  /// <summary>
  /// Uses the same arm order as the comparer overload, but compares Failure lists with F# generic
  /// equality in its equivalence-relation form instead of a supplied comparer.
  /// </summary>
  public bool Equals(CleanupResult<T> obj) => (this, obj) switch
  {
    (null, var _) => (obj is null),
    var _ when obj is null => false,
    var _ when (this is Failure ? 1 : 0) != (obj is Failure ? 1 : 0) => false,
    (Failure i0, Failure i1) => global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<global::System.Tuple<T, global::System.Exception>>>(i0.item, i1.item),
    var _ => true,
  };

  /// <summary>
  /// Objects of any other type are unequal, including a CleanupResult with a different T.
  /// </summary>
  public sealed override bool Equals(object obj) => obj switch
  {
    CleanupResult<T> i0 => this.Equals(i0),
    var _ => false,
  };

  /// <summary>
  /// Data-free Success case, instantiated by the _unique_Success initializer.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.CompilerServices.SpecialName]
  [global::System.Diagnostics.DebuggerTypeProxy(typeof(CleanupResult<>.SuccessDebugView))]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  internal class _Success : CleanupResult<T>
  {
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CleanupResult<>))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal _Success()
    {
    }
  }

  /// <summary>
  /// Public so callers can type-test for it and read Item. Its constructor is internal, so
  /// instances come from NewFailure.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.CompilerServices.SpecialName]
  [global::System.Diagnostics.DebuggerTypeProxy(typeof(CleanupResult<>.FailureDebugView))]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  public class Failure : CleanupResult<T>
  {
    /// <summary>
    /// The pairs of T value and Exception, kept in the order given to NewFailure.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpList<global::System.Tuple<T, global::System.Exception>> item;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CleanupResult<>))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal Failure(FSharpList<global::System.Tuple<T, global::System.Exception>> item)
    {
      this.item = item;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public FSharpList<global::System.Tuple<T, global::System.Exception>> Item
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.item;
      }
    }
  }

  /// <summary>
  /// Debugger proxy for Success. It has no public members, and its _obj is hidden from the
  /// debugger.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal class SuccessDebugView
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal CleanupResult<T>._Success _obj;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CleanupResult<>))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public SuccessDebugView(CleanupResult<T>._Success obj)
    {
      this._obj = obj;
    }
  }

  /// <summary>
  /// Debugger proxy for Failure that shows only the list of pairs, read through the hidden _obj.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal class FailureDebugView
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal CleanupResult<T>.Failure _obj;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CleanupResult<>))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public FailureDebugView(CleanupResult<T>.Failure obj)
    {
      this._obj = obj;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public FSharpList<global::System.Tuple<T, global::System.Exception>> Item
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this._obj.item;
      }
    }
  }
}
#pragma warning restore 1591
