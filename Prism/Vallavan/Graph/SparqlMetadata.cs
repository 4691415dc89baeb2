/*
 * SyntaxChildData's static constructor computes the edge-label data once, and SparqlMetadata
 * exposes it. The edge labels in SemanticMeta.containsSubtypeEdgeLabels are turned into their
 * literal names. Each name is then prefixed with a colon, and the results are joined with '|' into
 * one pattern string. The constructor has to assign its fields in a fixed order because later
 * steps read earlier fields back through SparqlMetadata's properties. literalize is separate from
 * this data: it swaps FormattableString arguments for literal text.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Vallavan.Graph;
using LanguagePrimitives = Microsoft.FSharp.Core.LanguagePrimitives;

namespace Vallavan.Graph
{
  [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class SparqlMetadata
  {
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static global::System.Collections.Generic.IEnumerable<string> syntaxChildEdgeLiterals => global::DispatchSupport.SyntaxChildData.EdgeLiteralNames;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::Microsoft.FSharp.Core.FSharpFunc<EdgeLabel, string> EdgeLiteralFormatter => global::DispatchSupport.SyntaxChildData.EdgeLiteralFormatter;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Collections.Frozen.FrozenSet<EdgeLabel> ContainsSubtypeLabels => global::DispatchSupport.SyntaxChildData.ContainsSubtypeEdgeLabels;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static string syntaxChildPattern => global::DispatchSupport.SyntaxChildData.SyntaxChildPattern;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::Microsoft.FSharp.Core.FSharpFunc<string, string> ColonPrefixFormatter => global::DispatchSupport.SyntaxChildData.ColonPrefixFormatter;

    /// <summary>
    /// The argument array is copied. Each argument for which LiteralTranslation.tryOf returns a
    /// value is replaced by that string, and every other argument is kept as it is. The result is a
    /// new FormattableString built on the same format string.
    /// </summary>
    public static global::System.FormattableString literalize(global::System.FormattableString line)
    {
      object[] array = line.GetArguments();
      if (array == null)
      {
        throw new global::System.ArgumentNullException("array");
      }

      object[] array2 = new object[array.Length];
      int num = 0;
      for (; num < array2.Length; num++)
      {
        object obj2 = array[num];
        FSharpValueOption<string> fSharpValueOption = LiteralTranslation.tryOf(obj2);
        object value;
        if (!fSharpValueOption.IsSome)
        {
          value = obj2;
        }
        else
        {
          string item = fSharpValueOption.Value;
          value = item;
        }

        array2[num] = value;
      }

      // The original Format string is reused, so each placeholder such as {0} still refers to the
      // same index in the rewritten array.
      global::System.FormattableString result = global::System.Runtime.CompilerServices.FormattableStringFactory.Create(line.Format, array2);
      return result;
    }

    [Serializable]
    internal sealed class EdgeLabelLiteral : FSharpFunc<EdgeLabel, string>
    {
      [DebuggerNonUserCode]
      internal EdgeLabelLiteral()
      {
      }

      /// <summary>
      /// The literal name of a label is taken from SemanticMeta.edgeLabels.
      /// </summary>
      public override string Invoke(EdgeLabel value)
      {
        return SemanticMeta.edgeLabels.Literal(value);
      }

      internal static readonly EdgeLabelLiteral EdgeLabelLiteralInstance = new EdgeLabelLiteral();
    }

    [Serializable]
    internal sealed class ColonPrefixer : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal ColonPrefixer()
      {
      }

      /// <summary>
      /// This forwards to ColonPrefixFormatter, so it works only after SyntaxChildData has assigned
      /// that field. Before that, the field is still null.
      /// </summary>
      public override string Invoke(string text)
      {
        return SparqlMetadata.ColonPrefixFormatter.Invoke(text);
      }

      internal static readonly ColonPrefixer ColonPrefixerInstance = new ColonPrefixer();
    }
  }
}

namespace DispatchSupport
{
  internal static class SyntaxChildData
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::System.Collections.Generic.IEnumerable<string> EdgeLiteralNames;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::Microsoft.FSharp.Core.FSharpFunc<EdgeLabel, string> EdgeLiteralFormatter;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::System.Collections.Frozen.FrozenSet<EdgeLabel> ContainsSubtypeEdgeLabels;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly string SyntaxChildPattern;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::Microsoft.FSharp.Core.FSharpFunc<string, string> ColonPrefixFormatter;

    /// <summary>
    /// Order matters here. EdgeLiteralFormatter and ContainsSubtypeEdgeLabels are assigned first
    /// because the next lines read them back through SparqlMetadata's properties, which return
    /// these same fields. Reading them earlier would give null.
    /// </summary>
    static SyntaxChildData()
    {
      EdgeLiteralFormatter = SparqlMetadata.EdgeLabelLiteral.EdgeLabelLiteralInstance;
      ContainsSubtypeEdgeLabels = SemanticMeta.containsSubtypeEdgeLabels;
      IEnumerable<EdgeLabel> list = SparqlMetadata.ContainsSubtypeLabels;
      // F# Seq.map is lazy. EdgeLiteralNames is therefore a deferred sequence that calls the
      // formatter again each time it is enumerated.
      EdgeLiteralNames = Microsoft.FSharp.Collections.SeqModule.Map<EdgeLabel, string>(SparqlMetadata.EdgeLiteralFormatter, list);
      Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string> format = new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>(":%s");
      // PrintFormatToStringThen applied to ":%s" gives a function that puts a colon in front of
      // its argument, so "x" becomes ":x".
      ColonPrefixFormatter = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(format);
      string @string = "|";
      // ColonPrefixer reads ColonPrefixFormatter, so that field must be assigned above before this
      // line runs.
      IEnumerable<string> value = Microsoft.FSharp.Collections.SeqModule.Map<string, string>((Microsoft.FSharp.Core.FSharpFunc<string, string>)SparqlMetadata.ColonPrefixer.ColonPrefixerInstance, SparqlMetadata.syntaxChildEdgeLiterals);
      // string.Join forces the lazy sequences right away, so the pattern is built only once. For
      // example, literals a and b give ":a|:b", and an empty label set gives an empty string.
      SyntaxChildPattern = string.Join(@string, value);
    }
  }
}
