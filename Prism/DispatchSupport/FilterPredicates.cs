/*
 * Two F# function objects serve as predicates. The first matches a variable binding whose name
 * equals the stored name exactly and case-sensitively. The second parses a results format's MIME
 * type and compares it with the stored content type through F# generic equality.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using LanguagePrimitives = Microsoft.FSharp.Core.LanguagePrimitives;
using MimeKit;
namespace DispatchSupport;
internal static class FilterPredicates
{
  [Serializable]
  internal sealed class VariableNameMatcher : FSharpFunc<SparqlVariableBinding, bool>
  {
    public string name;

    [DebuggerNonUserCode]
    internal VariableNameMatcher(string name)
    {
      this.name = name;
    }

    public override bool Invoke(SparqlVariableBinding var)
    {
      return string.Equals(var.name, name, StringComparison.Ordinal);
    }
  }

  [Serializable]
  internal sealed class ContentTypeMatcher : FSharpFunc<SparqlResultsFormat, bool>
  {
    public ContentType contentType;

    [DebuggerNonUserCode]
    internal ContentTypeMatcher(ContentType contentType)
    {
      this.contentType = contentType;
    }

    public override bool Invoke(SparqlResultsFormat fmt)
    {
      // The format's MIME string is parsed again on every call, and nothing here catches
      // exceptions, so any exception thrown by ContentType.Parse reaches the caller instead of
      // becoming false.
      object obj = LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<ContentType>(ContentType.Parse(fmt.MimeType), contentType);
      return (bool)obj;
    }
  }
}
