/*
 * Defines the three kinds of message the collector's mailbox agent accepts, as a closed union.
 * Event carries one telemetry payload, Collect carries a reply channel answered with an optional
 * TimeSpan, and Dispose carries a reply channel answered with Unit. Messages are built through
 * NewEvent, NewCollect and NewDispose. Consumers tell them apart by the Is properties, the Tag
 * number or a type test. Nested proxy classes shape how each case appears in a debugger.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Vallavan.Prism.Site.FeatureTelemetry;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;

/// <summary>
/// The union has no structural equality or comparison, and its cases must be referenced through the
/// type name.
/// </summary>
[Serializable()]
[StructLayoutAttribute(LayoutKind.Auto, CharSet = CharSet.Auto)]
[NoEqualityAttribute()]
[NoComparisonAttribute()]
[RequireQualifiedAccessAttribute()]
[DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
[CompilationMappingAttribute(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
internal abstract class FeatureTelemetryCollectorMessage {
	/// <summary>
	/// Only code in this assembly can derive from the abstract base, and the three nested classes
	/// are the cases used. The dynamic-dependency attribute keeps fields, properties and nested
	/// types from being trimmed away.
	/// </summary>
	[DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FeatureTelemetryCollectorMessage))]
	[DebuggerNonUserCodeAttribute()]
	internal FeatureTelemetryCollectorMessage() {
	}

    /// <summary>
    /// Case 0. The factory returns the base type so every message can be posted through the same
    /// agent.
    /// </summary>
    [CompilationMappingAttribute(SourceConstructFlags.UnionCase, 0)]
    [DebuggerNonUserCodeAttribute()]
	internal static FeatureTelemetryCollectorMessage NewEvent(FeatureTelemetryPayload item) {
		return new Event(item);
	}
	[DebuggerNonUserCodeAttribute()]
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	internal bool IsEvent { [DebuggerNonUserCodeAttribute()] get {
		return this is Event;
	} }

    /// <summary>
    /// Case 1. The channel is answered with an optional TimeSpan, which is the value PostAndReply
    /// in Shutdown receives.
    /// </summary>
    [CompilationMappingAttribute(SourceConstructFlags.UnionCase, 1)]
    [DebuggerNonUserCodeAttribute()]
	internal static FeatureTelemetryCollectorMessage NewCollect(FSharpAsyncReplyChannel<FSharpOption<TimeSpan>> item) {
		return new Collect(item);
	}
	[DebuggerNonUserCodeAttribute()]
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	internal bool IsCollect { [DebuggerNonUserCodeAttribute()] get {
		return this is Collect;
	} }

    /// <summary>
    /// Case 2. The Unit channel lets a sender wait for the agent's reply.
    /// </summary>
    [CompilationMappingAttribute(SourceConstructFlags.UnionCase, 2)]
    [DebuggerNonUserCodeAttribute()]
	internal static FeatureTelemetryCollectorMessage NewDispose(FSharpAsyncReplyChannel<Unit> item) {
		return new Dispose(item);
	}
	[DebuggerNonUserCodeAttribute()]
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	internal bool IsDispose { [DebuggerNonUserCodeAttribute()] get {
		return this is Dispose;
	} }

	/// <summary>
	/// Tag checks Dispose first, then Collect, and falls back to 0. So Event is 0, Collect 1 and
	/// Dispose 2, matching the case numbers in the CompilationMapping attributes.
	/// </summary>
	[DebuggerNonUserCodeAttribute()]
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	internal int Tag { [DebuggerNonUserCodeAttribute()] get {
		return this is Dispose ? 2 : this is Collect ? 1 : 0;
	} }

	/// <summary>
	/// Backs the DebuggerDisplay attribute with the %+0.8A format, which adds width and precision
	/// flags that ToString's %+A does not use.
	/// </summary>
	[SpecialNameAttribute()]
	[DebuggerNonUserCodeAttribute()]
	internal object __DebugDisplay() {
		return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FeatureTelemetryCollectorMessage, string>>(
			new PrintfFormat<
                FSharpFunc<FeatureTelemetryCollectorMessage, string>,
				Unit,
				string,
				string,
				string>("%+0.8A")).Invoke(this);
	}

	/// <summary>
	/// Renders the message with F# structured formatting, showing the case and its item.
	/// </summary>
	public override string ToString() {
		return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FeatureTelemetryCollectorMessage, string>>(
			new PrintfFormat<
                FSharpFunc<FeatureTelemetryCollectorMessage, string>,
				Unit,
				string,
				string,
				FeatureTelemetryCollectorMessage>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Holds one payload in a readonly field. Item exposes it, and EventProxy shows it in the
	/// debugger.
	/// </summary>
	[SerializableAttribute()]
    [SpecialNameAttribute()]
    [DebuggerTypeProxy(typeof(EventProxy))]
    [DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
	internal class Event : FeatureTelemetryCollectorMessage {
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		internal readonly FeatureTelemetryPayload item;

		[DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FeatureTelemetryCollectorMessage))]
		[DebuggerNonUserCodeAttribute()]
		internal Event(FeatureTelemetryPayload item) {
			this.item = item;
		}

		[CompilationMappingAttribute(SourceConstructFlags.Field, 0, 0)]
		[DebuggerNonUserCodeAttribute()]
		internal FeatureTelemetryPayload Item { [DebuggerNonUserCodeAttribute()] get {
			return item;
		} }
	}

	/// <summary>
	/// A PostAndReply caller waits until the agent replies on this channel or its timeout expires.
	/// </summary>
	[SerializableAttribute()]
    [SpecialNameAttribute()]
    [DebuggerTypeProxy(typeof(CollectProxy))]
    [DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
	internal class Collect : FeatureTelemetryCollectorMessage {
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		internal readonly FSharpAsyncReplyChannel<FSharpOption<TimeSpan>> item;

		[DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FeatureTelemetryCollectorMessage))]
		[DebuggerNonUserCodeAttribute()]
		internal Collect(FSharpAsyncReplyChannel<FSharpOption<TimeSpan>> item) {
			this.item = item;
		}

		[CompilationMappingAttribute(SourceConstructFlags.Field, 1, 0)]
		[DebuggerNonUserCodeAttribute()]
		internal FSharpAsyncReplyChannel<FSharpOption<TimeSpan>> Item { [DebuggerNonUserCodeAttribute()] get {
			return item;
		} }
	}

	/// <summary>
	/// Same shape as Collect but with a Unit channel, so the sender resumes once the agent replies.
	/// </summary>
	[SerializableAttribute()]
    [SpecialNameAttribute()]
    [DebuggerTypeProxy(typeof(DisposeProxy))]
    [DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
	internal class Dispose : FeatureTelemetryCollectorMessage {
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		internal readonly FSharpAsyncReplyChannel<Unit> item;

		[DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FeatureTelemetryCollectorMessage))]
		[DebuggerNonUserCodeAttribute()]
		internal Dispose(FSharpAsyncReplyChannel<Unit> item) {
			this.item = item;
		}

		[CompilationMappingAttribute(SourceConstructFlags.Field, 2, 0)]
		[DebuggerNonUserCodeAttribute()]
		internal FSharpAsyncReplyChannel<Unit> Item { [DebuggerNonUserCodeAttribute()] get {
			return item;
		} }
	}

	/// <summary>
	/// Debugger type proxies show a single Item property for each case. The raw fields are hidden
	/// with DebuggerBrowsable Never so the item is not shown twice.
	/// </summary>
	[SpecialNameAttribute()]
	internal class EventProxy {
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		internal Event _obj;

		[DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FeatureTelemetryCollectorMessage))]
		[DebuggerNonUserCodeAttribute()]
		public EventProxy(Event obj) {
			_obj = obj;
		}

		[CompilationMappingAttribute(SourceConstructFlags.Field, 0, 0)]
		[DebuggerNonUserCodeAttribute()]
		public FeatureTelemetryPayload Item { [DebuggerNonUserCodeAttribute()] get {
			return _obj.item;
		} }
	}

	/// <summary>
	/// Reads the Collect case's channel straight from its internal field.
	/// </summary>
	[SpecialNameAttribute()]
	internal class CollectProxy {
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		internal Collect _obj;

		[DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FeatureTelemetryCollectorMessage))]
		[DebuggerNonUserCodeAttribute()]
		public CollectProxy(Collect obj) {
			_obj = obj;
		}

		[CompilationMappingAttribute(SourceConstructFlags.Field, 1, 0)]
		[DebuggerNonUserCodeAttribute()]
		public FSharpAsyncReplyChannel<FSharpOption<TimeSpan>> Item { [DebuggerNonUserCodeAttribute()] get {
			return _obj.item;
		} }
	}

	/// <summary>
	/// Reads the Dispose case's channel straight from its internal field.
	/// </summary>
	[SpecialNameAttribute()]
	internal class DisposeProxy {
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		internal Dispose _obj;

		[DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FeatureTelemetryCollectorMessage))]
		[DebuggerNonUserCodeAttribute()]
		public DisposeProxy(Dispose obj) {
			_obj = obj;
		}

		[CompilationMappingAttribute(SourceConstructFlags.Field, 2, 0)]
		[DebuggerNonUserCodeAttribute()]
		public FSharpAsyncReplyChannel<Unit> Item { [DebuggerNonUserCodeAttribute()] get {
			return _obj.item;
		} }
	}
}
