/*
 * Supplies the serializer's tracer and a family of small FSharpFunc closures used to write
 * string-array JSON properties. The base writer is a curried function taking a property name and
 * then an IEnumerable<string>. Each factory class receives it, applies it to a name in Invoke, and
 * wraps the resulting one-argument function in an adapter that accepts an F# set or list and
 * upcasts it before forwarding. StringArrayWriteClosure is the two-argument form that carries a
 * module and a writer cell into WriteStringArrayProperty. A static holder creates the tracer the
 * first time that holder is touched.
 */
using System.Text.Json;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.CompilationMappingAttribute;
using Microsoft.FSharp.Collections;
using Vallavan.Basis;
using Vallavan.Syntax;
namespace Vallavan.Workspace {
[RequireQualifiedAccess]
public static partial class AppJsonSerializer {
  /// <summary>
  /// Read through TraceHolder, whose static constructor builds the tracer on first access; every
  /// later read returns that same instance.
  /// </summary>
  internal static ATrace trace {
    get {
      return Support.TraceHolder.SerializerTrace;
    }
  }
  /// <summary>
  /// Two-argument closure: deriving from OptimizedClosures.FSharpFunc lets callers pass name and
  /// items together in one Invoke instead of building a partial closure per name.
  /// </summary>
  [Serializable]
  internal sealed class StringArrayWriteClosure : OptimizedClosures.FSharpFunc<string,IEnumerable<string>,Unit> {
    /// <summary>
    /// Module handed unchanged to every write this closure performs.
    /// </summary>
    public Module ModuleContext;
    /// <summary>
    /// Captured as the FSharpRef cell rather than its Contents, so every call hands on the same
    /// cell and whatever writer it holds at that moment.
    /// </summary>
    public FSharpRef<Utf8JsonWriter> writer;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringArrayWriteClosure(Module moduleContext,FSharpRef<Utf8JsonWriter> writer) {
      this.ModuleContext = moduleContext;
      this.writer = writer;
    }
    /// <summary>
    /// Forwards all four values straight to WriteStringArrayProperty, discards that call's result
    /// and returns unit.
    /// </summary>
    public override Unit Invoke(string name,IEnumerable<string> items) {
      AppJsonSerializer.WriteStringArrayProperty(ModuleContext,writer,name,items);
      // F# unit is represented by null at run time, so this is the ordinary unit result.
      return (Unit)null;
    }
  }

  /// <summary>
  /// Adapts a writer over IEnumerable&lt;string&gt; to accept an F# set; an F# set enumerates in
  /// ascending order, so elements reach the writer sorted and without duplicates.
  /// </summary>
  [Serializable]
  internal sealed class StringSetWriteClosure : FSharpFunc<FSharpSet<string>,Unit> {
    /// <summary>
    /// Already bound to a property name by the factory that built this adapter.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>,Unit> Continuation;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetWriteClosure(FSharpFunc<IEnumerable<string>,Unit> continuation) {
      this.Continuation = continuation;
    }
    /// <summary>
    /// Only an upcast: the set object itself is passed on, with no copy made.
    /// </summary>
    public override Unit Invoke(FSharpSet<string> items) {
      return Continuation.Invoke((IEnumerable<string>)items);
    }
  }

  /// <summary>
  /// Curried factory: given a property name, yields a set writer for that property by applying the
  /// stored base writer and wrapping the result.
  /// </summary>
  [Serializable]
  internal sealed class StringSetWriterFactory : FSharpFunc<string,FSharpFunc<FSharpSet<string>,Unit>> {
    public FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetWriterFactory(FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty) {
      this.writeStringArrayProperty = writeStringArrayProperty;
    }
    /// <summary>
    /// Each call applies the base writer anew, so two calls with the same name give two distinct
    /// adapters.
    /// </summary>
    public override FSharpFunc<FSharpSet<string>,Unit> Invoke(string name) {
      FSharpFunc<IEnumerable<string>,Unit> write =
        writeStringArrayProperty.Invoke(name);
      return new AppJsonSerializer.StringSetWriteClosure(write);
    }
  }

  /// <summary>
  /// Same shape and behaviour as StringSetWriteClosure: a set is upcast to
  /// IEnumerable&lt;string&gt; and passed to the captured continuation.
  /// </summary>
  [Serializable]
  internal sealed class StringSetWriteAdapter : FSharpFunc<FSharpSet<string>,Unit> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>,Unit> Continuation;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetWriteAdapter(FSharpFunc<IEnumerable<string>,Unit> continuation) {
      this.Continuation = continuation;
    }
    public override Unit Invoke(FSharpSet<string> items) {
      return Continuation.Invoke((IEnumerable<string>)items);
    }
  }

  /// <summary>
  /// Name-to-set-writer factory pairing the base writer with StringSetWriteAdapter; its Invoke
  /// follows the same apply-then-wrap steps as StringSetWriterFactory.
  /// </summary>
  [Serializable]
  internal sealed class StringSetWriterBuilder : FSharpFunc<string,FSharpFunc<FSharpSet<string>,Unit>> {
    public FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetWriterBuilder(FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty) {
      this.writeStringArrayProperty = writeStringArrayProperty;
    }
    public override FSharpFunc<FSharpSet<string>,Unit> Invoke(string name) {
      FSharpFunc<IEnumerable<string>,Unit> write =
        writeStringArrayProperty.Invoke(name);
      return new AppJsonSerializer.StringSetWriteAdapter(write);
    }
  }

  /// <summary>
  /// List counterpart of the set adapters; an F# list enumerates head to tail, so its order and any
  /// repeated entries are kept in what the writer receives.
  /// </summary>
  [Serializable]
  internal sealed class StringListWriteClosure : FSharpFunc<FSharpList<string>,Unit> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>,Unit> Continuation;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringListWriteClosure(FSharpFunc<IEnumerable<string>,Unit> continuation) {
      this.Continuation = continuation;
    }
    public override Unit Invoke(FSharpList<string> items) {
      return Continuation.Invoke((IEnumerable<string>)items);
    }
  }

  /// <summary>
  /// Given a property name, returns a list writer: the base writer is applied to the name and
  /// wrapped in StringListWriteClosure.
  /// </summary>
  [Serializable]
  internal sealed class StringListWriterFactory : FSharpFunc<string,FSharpFunc<FSharpList<string>,Unit>> {
    public FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringListWriterFactory(FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty) {
      this.writeStringArrayProperty = writeStringArrayProperty;
    }
    public override FSharpFunc<FSharpList<string>,Unit> Invoke(string name) {
      FSharpFunc<IEnumerable<string>,Unit> write =
        writeStringArrayProperty.Invoke(name);
      return new AppJsonSerializer.StringListWriteClosure(write);
    }
  }

  /// <summary>
  /// Stateless projection from a PreprocessorSymbol to its Item string, usable wherever an
  /// FSharpFunc mapping symbols to strings is expected.
  /// </summary>
  [Serializable]
  internal sealed class PreprocessorSymbolItemSelector : FSharpFunc<PreprocessorSymbol,string> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal PreprocessorSymbolItemSelector() {
    }
    public override string Invoke(PreprocessorSymbol symbol) {
      return symbol.Item;
    }
    /// <summary>
    /// Shared instance; since it holds no state, one object serves every caller and repeated use
    /// allocates nothing.
    /// </summary>
    internal static readonly PreprocessorSymbolItemSelector Instance = new PreprocessorSymbolItemSelector();
  }

  /// <summary>
  /// Another set-to-IEnumerable adapter, paired with StringSetWriterResolver below.
  /// </summary>
  [Serializable]
  internal sealed class StringSetEnumerableAdapter : FSharpFunc<FSharpSet<string>,Unit> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>,Unit> Continuation;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetEnumerableAdapter(FSharpFunc<IEnumerable<string>,Unit> continuation) {
      this.Continuation = continuation;
    }
    public override Unit Invoke(FSharpSet<string> items) {
      return Continuation.Invoke((IEnumerable<string>)items);
    }
  }

  /// <summary>
  /// Applies the base writer to a name and wraps it in StringSetEnumerableAdapter, so the returned
  /// function takes a set.
  /// </summary>
  [Serializable]
  internal sealed class StringSetWriterResolver : FSharpFunc<string,FSharpFunc<FSharpSet<string>,Unit>> {
    public FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetWriterResolver(FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty) {
      this.writeStringArrayProperty = writeStringArrayProperty;
    }
    public override FSharpFunc<FSharpSet<string>,Unit> Invoke(string name) {
      FSharpFunc<IEnumerable<string>,Unit> write =
        writeStringArrayProperty.Invoke(name);
      return new AppJsonSerializer.StringSetEnumerableAdapter(write);
    }
  }

  /// <summary>
  /// Set adapter forwarding its set, upcast, to the continuation fixed by StringSetWriterProvider.
  /// </summary>
  [Serializable]
  internal sealed class StringSetLambdaWrapper : FSharpFunc<FSharpSet<string>,Unit> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>,Unit> Continuation;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetLambdaWrapper(FSharpFunc<IEnumerable<string>,Unit> continuation) {
      this.Continuation = continuation;
    }
    public override Unit Invoke(FSharpSet<string> items) {
      return Continuation.Invoke((IEnumerable<string>)items);
    }
  }

  /// <summary>
  /// Name-to-set-writer factory built on StringSetLambdaWrapper.
  /// </summary>
  [Serializable]
  internal sealed class StringSetWriterProvider : FSharpFunc<string,FSharpFunc<FSharpSet<string>,Unit>> {
    public FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetWriterProvider(FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty) {
      this.writeStringArrayProperty = writeStringArrayProperty;
    }
    public override FSharpFunc<FSharpSet<string>,Unit> Invoke(string name) {
      FSharpFunc<IEnumerable<string>,Unit> write =
        writeStringArrayProperty.Invoke(name);
      return new AppJsonSerializer.StringSetLambdaWrapper(write);
    }
  }

  /// <summary>
  /// Set adapter forwarding to the continuation fixed by StringSetWriterCreator.
  /// </summary>
  [Serializable]
  internal sealed class StringSetFunctionWrapper : FSharpFunc<FSharpSet<string>,Unit> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>,Unit> Continuation;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetFunctionWrapper(FSharpFunc<IEnumerable<string>,Unit> continuation) {
      this.Continuation = continuation;
    }
    public override Unit Invoke(FSharpSet<string> items) {
      return Continuation.Invoke((IEnumerable<string>)items);
    }
  }

  /// <summary>
  /// Factory returning StringSetFunctionWrapper around the base writer applied to the given name.
  /// </summary>
  [Serializable]
  internal sealed class StringSetWriterCreator : FSharpFunc<string,FSharpFunc<FSharpSet<string>,Unit>> {
    public FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringSetWriterCreator(FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty) {
      this.writeStringArrayProperty = writeStringArrayProperty;
    }
    public override FSharpFunc<FSharpSet<string>,Unit> Invoke(string name) {
      FSharpFunc<IEnumerable<string>,Unit> write =
        writeStringArrayProperty.Invoke(name);
      return new AppJsonSerializer.StringSetFunctionWrapper(write);
    }
  }

  /// <summary>
  /// List adapter; like StringListWriteClosure, the list's order and repeats pass through
  /// unchanged.
  /// </summary>
  [Serializable]
  internal sealed class StringListEnumerableAdapter : FSharpFunc<FSharpList<string>,Unit> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>,Unit> Continuation;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringListEnumerableAdapter(FSharpFunc<IEnumerable<string>,Unit> continuation) {
      this.Continuation = continuation;
    }
    public override Unit Invoke(FSharpList<string> items) {
      return Continuation.Invoke((IEnumerable<string>)items);
    }
  }

  /// <summary>
  /// Pairs the base writer, applied to a name, with StringListEnumerableAdapter.
  /// </summary>
  [Serializable]
  internal sealed class StringListWriterProvider : FSharpFunc<string,FSharpFunc<FSharpList<string>,Unit>> {
    public FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringListWriterProvider(FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty) {
      this.writeStringArrayProperty = writeStringArrayProperty;
    }
    public override FSharpFunc<FSharpList<string>,Unit> Invoke(string name) {
      FSharpFunc<IEnumerable<string>,Unit> write =
        writeStringArrayProperty.Invoke(name);
      return new AppJsonSerializer.StringListEnumerableAdapter(write);
    }
  }

  /// <summary>
  /// List adapter used by StringListWriterCreator.
  /// </summary>
  [Serializable]
  internal sealed class StringListFunctionWrapper : FSharpFunc<FSharpList<string>,Unit> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<IEnumerable<string>,Unit> Continuation;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringListFunctionWrapper(FSharpFunc<IEnumerable<string>,Unit> continuation) {
      this.Continuation = continuation;
    }
    public override Unit Invoke(FSharpList<string> items) {
      return Continuation.Invoke((IEnumerable<string>)items);
    }
  }

  /// <summary>
  /// Factory wrapping the base writer, applied to a name, in StringListFunctionWrapper.
  /// </summary>
  [Serializable]
  internal sealed class StringListWriterCreator : FSharpFunc<
                                         string,
                                         FSharpFunc<FSharpList<string>,Unit>
                                       > {
    public FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringListWriterCreator(FSharpFunc<string,FSharpFunc<IEnumerable<string>,Unit>> writeStringArrayProperty) {
      this.writeStringArrayProperty = writeStringArrayProperty;
    }
    public override FSharpFunc<FSharpList<string>,Unit> Invoke(string name) {
      FSharpFunc<IEnumerable<string>,Unit> write =
        writeStringArrayProperty.Invoke(name);
      return new AppJsonSerializer.StringListFunctionWrapper(write);
    }
  }
}
}
namespace Support {
  /// <summary>
  /// Holds the serializer tracer in a static readonly field, so it is created once per application
  /// domain and shared by all readers.
  /// </summary>
  internal static class TraceHolder {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Vallavan.Basis.ATrace SerializerTrace;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int InitCount;
    /// <summary>
    /// The runtime runs this before the first access to any member, so SerializerTrace is set
    /// before AppJsonSerializer.trace can read it; the tracer is named after the serializer.
    /// </summary>
    static TraceHolder() {
      SerializerTrace = Vallavan.Basis.Tracers.atrace("AppJsonSerializer");
    }
  }
}
