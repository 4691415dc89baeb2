/*
 * A string wrapper whose equality, hashing and ordering all use StringComparer.OrdinalIgnoreCase,
 * so values such as "Key" and "KEY" are equal, hash alike and sort together, while Value and
 * ToString give back the original text unchanged.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System.Diagnostics.CodeAnalysis;

namespace Vallavan.Basis
{
   /// <summary>
   /// Wraps a string that is compared and hashed with <c>StringComparer.OrdinalIgnoreCase</c>.
   /// </summary>
   [Serializable]
   [Struct]
   [CustomEquality]
   [CustomComparison]
   [CompilationMapping(SourceConstructFlags.RecordType)]
   public readonly struct OrdinalIgnoreCaseString : IComparable, IComparable<OrdinalIgnoreCaseString>, IEquatable<OrdinalIgnoreCaseString>
   {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal readonly string text;
      [CompilationMapping(SourceConstructFlags.Field, 0)] public string Value { [DebuggerNonUserCode] get => text; }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(OrdinalIgnoreCaseString))]
      public OrdinalIgnoreCaseString(string value)
      {
         this.text = value;
      }
      /// <summary>
      /// Hashing with the same comparer as Equals keeps dictionary lookups consistent: "abc" and
      /// "ABC" land in the same bucket.
      /// </summary>
      public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(text);
      public override bool Equals(object other) => other is OrdinalIgnoreCaseString str && ((IEquatable<OrdinalIgnoreCaseString>)this).Equals(str);
      public override string ToString() => text;
      bool IEquatable<OrdinalIgnoreCaseString>.Equals(OrdinalIgnoreCaseString other) => StringComparer.OrdinalIgnoreCase.Equals(text, other.text);
      /// <summary>
      /// Case is ignored but culture is not used, so "apple" sorts before "Banana" even though 'a'
      /// has a higher code than 'B'.
      /// </summary>
      int IComparable<OrdinalIgnoreCaseString>.CompareTo(OrdinalIgnoreCaseString other) => StringComparer.OrdinalIgnoreCase.Compare(text, other.text);
      /// <summary>
      /// Any object that is not an OrdinalIgnoreCaseString, null included, makes this instance
      /// report itself as smaller.
      /// </summary>
      int IComparable.CompareTo(object other) => other is OrdinalIgnoreCaseString str ? ((IComparable<OrdinalIgnoreCaseString>)this).CompareTo(str) : -1;
   }
}
