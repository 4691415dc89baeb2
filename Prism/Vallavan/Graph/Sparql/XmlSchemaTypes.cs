/*
 * Each XML Schema datatype is represented as an index into a fixed table of 45 names, with one
 * shared `XsType` instance per index in `all`. Equality, hashing and ordering all go by that
 * index. `XmlSchemaData` builds frozen sets and dictionaries from those instances: their names,
 * their qualified names and their URIs.
 */
using System;
using System.Collections.Frozen;
using System.Linq;
using Microsoft.FSharp.Collections;
using Vallavan.Graph.Sparql;

namespace Vallavan.Graph.Sparql
{
  /// A built-in datatype of XML Schema, by the case number `XmlSchemaMetadata.tryParseXsValue` parses it under.
  [Serializable]
  public sealed class XsType : IEquatable<XsType>, IComparable<XsType>, IComparable
  {
    /// <summary>
    /// A name's position in this array is its tag, so inserting a name shifts the tag of every name
    /// after it.
    /// </summary>
    internal static readonly string[] names =
    [
      "string", "normalizedString", "token", "language", "NMTOKEN", "NMTOKENS", "Name", "NCName", "ID", "IDREF", "IDREFS",
      "ENTITY", "ENTITIES", "QName", "NOTATION", "decimal", "integer", "nonPositiveInteger", "negativeInteger",
      "nonNegativeInteger", "positiveInteger", "long", "int", "short", "byte", "unsignedLong", "unsignedInt",
      "unsignedShort", "unsignedByte", "float", "double", "boolean", "dateTime", "date", "dateTimeStamp", "duration",
      "time", "dayTimeDuration", "yearMonthDuration", "gYearMonth", "gYear", "gMonthDay", "gDay", "gMonth",
      "anyURI",
    ];

    /// <summary>
    /// Static fields are initialised in textual order, so `names` has to be declared above `all`.
    /// `all` holds tags 0 through 44.
    /// </summary>
    internal static readonly XsType[] all = Enumerable.Range(0, names.Length).Select(tag => new XsType(tag)).ToArray();

    internal readonly int _tag;

    /// <summary>
    /// The constructor is private, so the instances in `all` are the only ones that exist.
    /// </summary>
    XsType(int tag) => _tag = tag;

    public int Tag => _tag;

    /// <summary>
    /// For example, tag 22 gives "int".
    /// </summary>
    public static string StandardName(XsType xsType) => names[xsType._tag];

    public bool Equals(XsType other) => other is not null && other._tag == _tag;
    public override bool Equals(object obj) => obj is XsType other && Equals(other);
    public override int GetHashCode() => _tag;
    public int CompareTo(XsType other) => _tag.CompareTo(other._tag);
    /// <summary>
    /// Comparing with an object that is not an `XsType` throws `InvalidCastException`.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((XsType)obj);
    public override string ToString() => StandardName(this);
  }
}

namespace DispatchSupport
{
  /// The tables behind XmlSchemaMetadata: the types, their names, qualified names (`xs:int`) and URIs.
  internal static class XmlSchemaData
  {
    internal static readonly FrozenSet<XsType> AllXsTypes = XsType.all.ToFrozenSet();
    /// <summary>
    /// Both aliases refer to the same set instance as `AllXsTypes`.
    /// </summary>
    internal static readonly FrozenSet<XsType> KnownXsTypes = AllXsTypes;
    internal static readonly FrozenSet<XsType> Types = AllXsTypes;
    internal static readonly Microsoft.FSharp.Core.FSharpFunc<XsType, string> StandardNameFunction = XmlSchemaMetadata.StandardNameSelector.StandardNameSelectorInstance;
    internal static readonly Microsoft.FSharp.Core.FSharpFunc<XsType, string> QNameFunction = XmlSchemaMetadata.QNameSelector.QNameSelectorInstance;
    internal static readonly FrozenSet<string> StandardNames = SeqModule.Map(StandardNameFunction, KnownXsTypes).ToFrozenSet();
    internal static readonly FrozenSet<string> StandardQNames = SeqModule.Map(QNameFunction, KnownXsTypes).ToFrozenSet();
    /// <summary>
    /// `ToFrozenDictionary` throws `ArgumentException` if two types produce the same key.
    /// </summary>
    internal static readonly FrozenDictionary<string, XsType> StandardQNameMap =
      AllXsTypes.ToFrozenDictionary(XmlSchemaMetadata.PrefixedQNameFunction.Invoke, XmlSchemaMetadata.XsTypeIdentity.Invoke);
    internal static readonly FrozenDictionary<string, XsType> StandardUriMap =
      AllXsTypes.ToFrozenDictionary(XmlSchemaMetadata.XsTypeUriFunction.Invoke, XmlSchemaMetadata.XsTypePassThrough.Invoke);
  }
}
