/*
 * Defines eleven case classes nested in TypeDefinition and ten view classes that wrap other cases.
 * Each case holds one immutable array of Position values and passes its own tag, from 112 to 122,
 * to the base constructor. The view classes each hold one case object and expose its array as
 * Item. A case is built only through its internal constructor, which stores the array unchanged,
 * and the Item getter returns that same field, so a built case never changes its data. Within each
 * case the base tag and the first number in the Item property's CompilationMapping attribute are
 * equal; for example, TypeCookie uses 115 in both places.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Vallavan.Syntax
{
  public partial class TypeDefinition
  {
    /// <summary>隔離レベル設定要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypeIsolationLevelDebugView))]
    public class TypeIsolationLevel : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 112, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        // Item is the public way to read the stored array; the backing field is hidden from the
        // debugger by DebuggerBrowsable, so the debugger lists this property in its place.
        [DebuggerNonUserCode]
        get
        {
          // Returns the field itself; ImmutableArray is a struct over a shared array, so callers
          // get a value that sees the same elements without any copy of them being made.
          return item;
        }
      }
      /// <summary>
      /// DynamicDependency keeps the public and non-public fields and properties of TypeDefinition
      /// when the program is trimmed, so reflection over those members still finds them. The
      /// constructor is internal, so only this assembly can create the case.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypeIsolationLevel(ImmutableArray<Position> item)
        : base(112)
      {
        // Stored as given, with no check for a default or empty array; a default ImmutableArray
        // reaches Item unchanged, and reading its Length would then throw
        // InvalidOperationException.
        this.item = item;
      }
    }

    /// <summary>プロンプトモード設定要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypePromptModeDebugView))]
    public class TypePromptMode : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 113, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        // The CompilationMapping attribute on this property names case 113 and field index 0,
        // which matches the tag passed to the base constructor below; changing one number without
        // the other breaks that pairing.
        [DebuggerNonUserCode]
        get
        {
          // Returns the readonly field that is set once in the constructor, so repeated calls give
          // the same elements in the same order.
          return item;
        }
      }
      /// <summary>
      /// Only code in this assembly can create a TypePromptMode. The base call tags the object with
      /// 113, one of the distinct values from 112 to 122 used by the cases here.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypePromptMode(ImmutableArray<Position> item)
        : base(113)
      {
        this.item = item;
      }
    }

    /// <summary>ファイルアップロード設定要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypeFileUploadDebugView))]
    public class TypeFileUpload : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 114, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        // As in the other cases, the getter carries DebuggerNonUserCode, so stepping in the
        // debugger passes over it.
        [DebuggerNonUserCode]
        get
        {
          return item;
        }
      }
      /// <summary>
      /// The 114 given to base must stay equal to the 114 in the CompilationMapping attribute on
      /// Item; every case class here keeps its two numbers equal.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypeFileUpload(ImmutableArray<Position> item)
        : base(114)
      {
        this.item = item;
      }
    }

    /// <summary>クッキー処理定義要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypeCookieDebugView))]
    public class TypeCookie : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 115, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        // There is no setter, so once a TypeCookie is built its Position array can't be replaced
        // through this class.
        [DebuggerNonUserCode]
        get
        {
          return item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypeCookie(ImmutableArray<Position> item)
        : base(115)
      {
        // A readonly field can be assigned only in a constructor, which is what keeps the case's
        // data fixed once it is built.
        this.item = item;
      }
    }

    /// <summary>ページスタイル設定要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypePageStyleDebugView))]
    public class TypePageStyle : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 116, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          // An empty array comes back empty; nothing here substitutes a default or filters the
          // positions.
          return item;
        }
      }
      /// <summary>
      /// Tag 116 marks this case for TypeDefinition. For example, a TypePageStyle built from two
      /// positions has tag 116 and an Item.Length of 2.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypePageStyle(ImmutableArray<Position> item)
        : base(116)
      {
        this.item = item;
      }
    }

    /// <summary>レイアウト型設定要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypeReportLayoutTypeCase))]
    public class TypeReportLayoutType : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 117, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return item;
        }
      }
      /// <summary>
      /// Builds the case tagged 117 from the positions passed in; the array is the only data this
      /// subclass adds to TypeDefinition.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypeReportLayoutType(ImmutableArray<Position> item)
        : base(117)
      {
        this.item = item;
      }
    }

    /// <summary>テスト処理要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypeTestActionCase))]
    public class TypeTestAction : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 118, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          // Because ImmutableArray is a value type, the returned copy and the field share one
          // underlying array; no element list is duplicated per call.
          return item;
        }
      }
      /// <summary>
      /// Builds a case tagged 118. Its attribute set matches the other cases, so trimming keeps the
      /// same TypeDefinition members for this case too.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypeTestAction(ImmutableArray<Position> item)
        : base(118)
      {
        this.item = item;
      }
    }

    /// <summary>テストフィールド要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypeTestFieldCase))]
    public class TypeTestField : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 119, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return item;
        }
      }
      /// <summary>
      /// Builds a case tagged 119; the mapping attribute on Item above carries the same number and
      /// field index 0.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypeTestField(ImmutableArray<Position> item)
        : base(119)
      {
        this.item = item;
      }
    }

    /// <summary>テストフィルタ要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypeTestFilterCase))]
    public class TypeTestFilter : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 120, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return item;
        }
      }
      /// <summary>
      /// Builds a case tagged 120. The positions are kept by reference to the same immutable array,
      /// with no copying or sorting.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypeTestFilter(ImmutableArray<Position> item)
        : base(120)
      {
        this.item = item;
      }
    }

    /// <summary>テスト列要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypeTestPartCase))]
    public class TypeTestPart : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 121, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return item;
        }
      }
      /// <summary>
      /// Builds a case tagged 121; like the others, it accepts any ImmutableArray, including an
      /// empty one.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypeTestPart(ImmutableArray<Position> item)
        : base(121)
      {
        this.item = item;
      }
    }

    /// <summary>業務ページ要求要素</summary>
    [SpecialName]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    [DebuggerTypeProxy(typeof(TypeRequestPageCase))]
    public class TypeRequestPage : TypeDefinition
    {
      /// <summary>コンストラクタ引数</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ImmutableArray<Position> item;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 122, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return item;
        }
      }
      /// <summary>
      /// Builds a case tagged 122, the largest of the tags 112 to 122 used by the cases here.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      internal TypeRequestPage(ImmutableArray<Position> item)
        : base(122)
      {
        this.item = item;
      }
    }

    /// <summary>
    /// Wraps a TypeAction and exposes its internal item field as the public Item property, while
    /// the wrapped reference itself is hidden from the debugger by DebuggerBrowsable.
    /// </summary>
    [SpecialName]
    internal class ActionDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeAction _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          // Reads the wrapped object's field on every access, so the view reflects whatever that
          // object holds. If the constructor was given null, this access throws
          // NullReferenceException.
          return _obj.item;
        }
      }
      /// <summary>
      /// The constructor is public and accepts the object without a null check, keeping the
      /// reference rather than copying its data.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public ActionDebugView(TypeDefinition.TypeAction obj)
      {
        this._obj = obj;
      }
    }

    /// <summary>
    /// Has the same shape as the TypeAction view, but for TypeBlob; its mapping attribute names
    /// case 1 with field index 0.
    /// </summary>
    [SpecialName]
    internal class BlobDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeBlob _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          // Reaches into TypeBlob's internal item field, which is readable here because both types
          // are in the same assembly.
          return _obj.item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public BlobDebugView(TypeDefinition.TypeBlob obj)
      {
        this._obj = obj;
      }
    }

    /// <summary>
    /// View over TypeDate; its mapping attribute uses case 2, continuing the numbering from 0 used
    /// by these views.
    /// </summary>
    [SpecialName]
    internal class DateDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeDate _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj.item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public DateDebugView(TypeDefinition.TypeDate obj)
      {
        this._obj = obj;
      }
    }

    /// <summary>
    /// View over TypeTime, mapped as case 3, field index 0.
    /// </summary>
    [SpecialName]
    internal class TimeDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeTime _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj.item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public TimeDebugView(TypeDefinition.TypeTime obj)
      {
        // Keeps the reference only; a later change of which object the view wraps would need
        // direct assignment to the internal _obj field.
        this._obj = obj;
      }
    }

    /// <summary>
    /// View over TypeInteger, mapped as case 4; the view adds no state beyond the wrapped
    /// reference.
    /// </summary>
    [SpecialName]
    internal class IntegerDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeInteger _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj.item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public IntegerDebugView(TypeDefinition.TypeInteger obj)
      {
        this._obj = obj;
      }
    }

    /// <summary>
    /// View over TypeBoolean, mapped as case 5, field index 0.
    /// </summary>
    [SpecialName]
    internal class BooleanDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeBoolean _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj.item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public BooleanDebugView(TypeDefinition.TypeBoolean obj)
      {
        this._obj = obj;
      }
    }

    /// <summary>
    /// View over TypeDateTime, mapped as case 6.
    /// </summary>
    [SpecialName]
    internal class DateTimeDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeDateTime _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj.item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public DateTimeDebugView(TypeDefinition.TypeDateTime obj)
      {
        this._obj = obj;
      }
    }

    /// <summary>
    /// View over TypeDecimal, mapped as case 7; like the other views, it exposes only the position
    /// array and no other member of the wrapped object.
    /// </summary>
    [SpecialName]
    internal class DecimalDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeDecimal _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj.item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public DecimalDebugView(TypeDefinition.TypeDecimal obj)
      {
        this._obj = obj;
      }
    }

    /// <summary>
    /// View over TypeByte, mapped as case 8.
    /// </summary>
    [SpecialName]
    internal class ByteDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeByte _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj.item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public ByteDebugView(TypeDefinition.TypeByte obj)
      {
        this._obj = obj;
      }
    }

    /// <summary>
    /// View over TypeRecordRef, mapped as case 9, the last of the numbers 0 to 9 used by these
    /// views.
    /// </summary>
    [SpecialName]
    internal class RecordRefDebugView
    {
      /// <summary>取り出し用オブジェクト</summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypeDefinition.TypeRecordRef _obj;
      /// <summary>コンストラクタ引数</summary>
      [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
      [DebuggerNonUserCode]
      public ImmutableArray<Position> Item
      {
        [DebuggerNonUserCode]
        get
        {
          // Returns TypeRecordRef's item field directly, so the view and the wrapped object always
          // show the same array.
          return _obj.item;
        }
      }
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypeDefinition))]
      public RecordRefDebugView(TypeDefinition.TypeRecordRef obj)
      {
        // Stores the given object as is; every later read of Item goes through this reference.
        this._obj = obj;
      }
    }
  }
}
