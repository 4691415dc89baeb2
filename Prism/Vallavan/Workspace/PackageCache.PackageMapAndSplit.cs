/*
 * Builds a map from module id to the package file path and module read from every package file
 * under a file provider's root, and supplies small async helpers used elsewhere in the package
 * cache. CreatePackageMapActivity opens a trace activity with Using and hands it to
 * PackageMapBuilder, which lists the package files, seeds a shared progress counter with their
 * count, loops over them with ProcessPackageFile and then returns the filled map. Each file step
 * reports progress, extracts the package manifest and passes the result to
 * ManifestProgressContinuation, which adds a successful load to the shared map before the progress
 * reporter runs. The map, counter and progress sink are shared by reference across these steps,
 * and the map is returned only after the loop has finished with every file. The remaining types
 * are an object-structure predicate, completed-unit asyncs, bind steps and a progress step for
 * symbol file partitioning.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Channels;
using K4os.Compression.LZ4;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.IO;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.SymbolReference;
using Vallavan.SymbolReference.Parser;
namespace Vallavan.Workspace;

public static partial class PackageCache
{
	internal sealed partial class ManifestProgressContinuation : FSharpFunc<FSharpResult<global::System.Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>, FSharpAsync<Unit>>
	{
		/// <summary>
		/// Runs once a manifest load for packagePath has finished, using the progress sink, map and
		/// counter shared by ProcessPackageFile. It builds an add step that depends on the result,
		/// then binds it to the progress reporter, so the map is updated before progress for this
		/// file is reported.
		/// </summary>
		public override FSharpAsync<Unit> Invoke(FSharpResult<global::System.Tuple<Module, FSharpOption<PackageSignature>, string>, Exception> result)
		{
			FSharpAsync<Unit> addStep;
			// In FSharpResult, tag 0 is Ok. An Error result is a value, not a thrown exception, so
			// a package that fails to load adds nothing but still reaches progress reporting, and
			// the loop moves on to the next file.
			if (result.Tag != 0)
			{
				addStep = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
			}
			else
			{
				Module item = result.ResultValue.Item1;
				// The key is the module's id, and the value pairs the file it came from with the
				// module. The signature option and the string in the loaded tuple are dropped
				// here.
				map.Add(item.id, new global::System.Tuple<FilePath, Module>(packagePath, item));
				addStep = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
			}
			// Delay wraps the reporter so that it is built only when the bound chain reaches it,
			// which is after the add step has run.
			FSharpAsync<Unit> computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ProgressCounterReporter(progress, progressCounter, packagePath));
			FSharpFunc<Unit, FSharpAsync<Unit>> binder = new ConstantAsyncComputation(computation);
			return AsyncPrimitives.MakeAsync<Unit>(new BindAsyncActivation(addStep, binder));
		}
	}

	/// <summary>
	/// Runs the manifest load and feeds its Ok or Error result to the binder. AsyncPrimitives.Bind
	/// carries the caller's continuation and cancellation through both parts.
	/// </summary>
	[System.Serializable]
	internal sealed class BindManifestLoad : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpAsync<FSharpResult<global::System.Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>> computation;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpFunc<FSharpResult<global::System.Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>, FSharpAsync<Unit>> binder;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal BindManifestLoad(FSharpAsync<FSharpResult<global::System.Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>> computation, FSharpFunc<FSharpResult<global::System.Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>, FSharpAsync<Unit>> binder)
		{
			this.computation = computation;
			this.binder = binder;
		}

		public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
		{
			return AsyncPrimitives.Bind(ctxt, computation, binder);
		}
	}

	/// <summary>
	/// Per-file body of the package loop. All four fields are the same instances for every file, so
	/// every call adds to one map and reads one counter.
	/// </summary>
	[System.Serializable]
	internal sealed class ProcessPackageFile : FSharpFunc<FilePath, FSharpAsync<Unit>>
	{
		public IFileProvider fileProvider;

		public global::System.IProgress<global::System.Tuple<FilePath, ProgressIndex>> progress;

		public IMultiMap<Guid, global::System.Tuple<FilePath, Module>> map;

		public FSharpRef<ProgressIndex> progressCounter;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal ProcessPackageFile(IFileProvider fileProvider, global::System.IProgress<global::System.Tuple<FilePath, ProgressIndex>> progress, IMultiMap<Guid, global::System.Tuple<FilePath, Module>> map, FSharpRef<ProgressIndex> progressCounter)
		{
			this.fileProvider = fileProvider;
			this.progress = progress;
			this.map = map;
			this.progressCounter = progressCounter;
		}

		public override FSharpAsync<Unit> Invoke(FilePath packagePath)
		{
			// Reports before extraction starts, with the counter as it stands, because this method
			// never advances it. With 3 package files, the first report carries the seeded index 0
			// of 3.
			progress.Report(new global::System.Tuple<FilePath, ProgressIndex>(packagePath, progressCounter.contents));
			IFileAccessor accessor = new FileProviderFileAccessor(fileProvider, packagePath);
			// IgnoreProcessingStatusAsync is passed as the status callback, so the extractor's own
			// processing statuses are not forwarded to this progress sink.
			FSharpAsync<FSharpResult<global::System.Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>> computation = Package.extractPackageManifestFromAccessorAsync(accessor, IgnoreProcessingStatusAsync.Instance);
			FSharpFunc<FSharpResult<global::System.Tuple<Module, FSharpOption<PackageSignature>, string>, Exception>, FSharpAsync<Unit>> binder = new ManifestProgressContinuation(progress, map, progressCounter, packagePath);
			return AsyncPrimitives.MakeAsync<Unit>(new BindManifestLoad(computation, binder));
		}
	}

	/// <summary>
	/// Completes the async with the shared map as it is when this runs. Because it runs last in the
	/// sequence, that is after every file has been added.
	/// </summary>
	[System.Serializable]
	internal sealed class ReturnMapActivation : FSharpFunc<AsyncActivation<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>, AsyncReturn>
	{
		public IMultiMap<Guid, global::System.Tuple<FilePath, Module>> map;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal ReturnMapActivation(IMultiMap<Guid, global::System.Tuple<FilePath, Module>> map)
		{
			this.map = map;
		}

		public override AsyncReturn Invoke(AsyncActivation<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>> ctxt)
		{
			return AsyncActivation<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>.Success(ctxt, map);
		}
	}

	/// <summary>
	/// Builds the final async that yields the map. The builder wraps it in Delay, so the activation
	/// is created only when the sequence reaches it.
	/// </summary>
	[System.Serializable]
	internal sealed class MapResultAsync : FSharpFunc<Unit, FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>>
	{
		public IMultiMap<Guid, global::System.Tuple<FilePath, Module>> map;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal MapResultAsync(IMultiMap<Guid, global::System.Tuple<FilePath, Module>> map)
		{
			this.map = map;
		}

		public override FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>> Invoke(Unit unitVar)
		{
			return AsyncPrimitives.MakeAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>(new ReturnMapActivation(map));
		}
	}

	/// <summary>
	/// Ignores the unit left by the file loop and hands back the stored map-returning computation,
	/// which lets it serve as the second half of a bind.
	/// </summary>
	[System.Serializable]
	internal sealed class DeferredMapAsync : FSharpFunc<Unit, FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>> computation2;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal DeferredMapAsync(FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>> computation2)
		{
			this.computation2 = computation2;
		}

		public override FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>> Invoke(Unit unitVar0)
		{
			return computation2;
		}
	}

	/// <summary>
	/// Runs computation1, the loop over package files, and only then runs part2, so the caller
	/// never gets the map while files are still being processed.
	/// </summary>
	[System.Serializable]
	internal sealed class SequenceMapAsync : FSharpFunc<AsyncActivation<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>, AsyncReturn>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpAsync<Unit> computation1;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpFunc<Unit, FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>> part2;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal SequenceMapAsync(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>> part2)
		{
			this.computation1 = computation1;
			this.part2 = part2;
		}

		public override AsyncReturn Invoke(AsyncActivation<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>> ctxt)
		{
			return AsyncPrimitives.Bind(ctxt, computation1, part2);
		}
	}

	/// <summary>
	/// Entry step for building the package map. It opens a trace activity named
	/// createPackageMapAsync around the whole build.
	/// </summary>
	[System.Serializable]
	internal sealed class CreatePackageMapActivity : FSharpFunc<Unit, FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>>
	{
		public IFileProvider fileProvider;

		public global::System.IProgress<global::System.Tuple<FilePath, ProgressIndex>> progress;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal CreatePackageMapActivity(IFileProvider fileProvider, global::System.IProgress<global::System.Tuple<FilePath, ProgressIndex>> progress)
		{
			this.fileProvider = fileProvider;
			this.progress = progress;
		}

		public override FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>> Invoke(Unit unitVar)
		{
			FSharpAsyncBuilder defaultAsyncBuilder = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder;
			ATrace aTrace = PackageCache.trace;
			// Using disposes the activity when the inner async ends, whether it succeeds, fails or
			// is cancelled, so the trace span covers the full scan.
			return defaultAsyncBuilder.Using(aTrace.Info("createPackageMapAsync"), new PackageMapBuilder(fileProvider, progress));
		}
	}

	/// <summary>
	/// Does the scan inside the trace activity. The activity parameter is not used beyond keeping
	/// it open for the duration.
	/// </summary>
	[System.Serializable]
	internal sealed class PackageMapBuilder : FSharpFunc<global::System.Diagnostics.Activity, FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>>
	{
		public IFileProvider fileProvider;

		public global::System.IProgress<global::System.Tuple<FilePath, ProgressIndex>> progress;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal PackageMapBuilder(IFileProvider fileProvider, global::System.IProgress<global::System.Tuple<FilePath, ProgressIndex>> progress)
		{
			this.fileProvider = fileProvider;
			this.progress = progress;
		}

		public override FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>> Invoke(global::System.Diagnostics.Activity activity)
		{
			// A new map is created on each invocation, keyed by Guid with the default comparer, so
			// separate builds share no state.
			IMultiMap<Guid, global::System.Tuple<FilePath, Module>> map = new MultiMap<Guid, global::System.Tuple<FilePath, Module>>(EqualityComparer<Guid>.Default);
			// The file search is turned into a list only so its length can set the progress total.
			// PathRecursionDepth.Bottom is passed as the search depth.
			FSharpList<FilePath> paths = SeqModule.ToList(IFileProviderExtensions.FindFiles(fileProvider, FilePath.Empty, PathRecursionDepth.Bottom, WorkspaceFilePatterns.PackageFilePathPattern));
			// The checked cast would throw on a negative length, and a list length is never
			// negative. For example, 5 matching files give a ProgressIndex of 0 with a total of
			// Some 5.
			FSharpRef<ProgressIndex> progressCounter = new FSharpRef<ProgressIndex>(new ProgressIndex(0u, FSharpValueOption<uint>.NewValueSome(checked((uint)paths.Length))));
			// For runs ProcessPackageFile for one path at a time, in order. It iterates a fresh
			// FindFiles call rather than the paths list built above.
			FSharpAsync<Unit> computation = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.For(IFileProviderExtensions.FindFiles(fileProvider, FilePath.Empty, PathRecursionDepth.Bottom, WorkspaceFilePatterns.PackageFilePathPattern), new ProcessPackageFile(fileProvider, progress, map, progressCounter));
			FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>> part = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new MapResultAsync(map));
			FSharpFunc<Unit, FSharpAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>> part2 = new DeferredMapAsync(part);
			// Sequences the file loop before the map-returning step, so the result is the map
			// filled by every processed file.
			return AsyncPrimitives.MakeAsync<IMultiMap<Guid, global::System.Tuple<FilePath, Module>>>(new SequenceMapAsync(computation, part2));
		}
	}

	/// <summary>
	/// Predicate that is true only for the Object case of SymbolStructure and false for every other
	/// case.
	/// </summary>
	[System.Serializable]
	internal sealed class ObjectStructureMatcher : FSharpFunc<SymbolStructure, bool>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal ObjectStructureMatcher()
		{
		}

		public override bool Invoke(SymbolStructure x)
		{
			if (x is SymbolStructure.Object)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Holds no state, so a single shared instance is reused.
		/// </summary>
		internal static readonly ObjectStructureMatcher SharedObjectMatcher = new ObjectStructureMatcher();
	}

	[System.Serializable]
	internal sealed partial class CharPredicate : FSharpFunc<char, bool>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal CharPredicate()
		{
		}

		/// <summary>
		/// Holds no fields, so one shared instance is reused wherever the predicate is needed.
		/// </summary>
		internal static readonly CharPredicate SharedCharPredicate = new CharPredicate();
	}

	/// <summary>
	/// Activation that completes immediately with unit. It is used as the tail of a bind that has
	/// nothing left to do.
	/// </summary>
	[System.Serializable]
	internal sealed class CompletedUnitActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal CompletedUnitActivation()
		{
		}

		public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
		{
			// F# represents the Unit value as null, so passing null here is a normal unit result.
			return AsyncActivation<Unit>.Success(ctxt, null);
		}

		internal static readonly CompletedUnitActivation SharedCompletedUnit = new CompletedUnitActivation();
	}

	/// <summary>
	/// Produces an async that completes at once with unit when started. A single shared instance is
	/// used as a binder that ignores its input.
	/// </summary>
	[System.Serializable]
	internal sealed class CompletedUnitAsyncFactory : FSharpFunc<Unit, FSharpAsync<Unit>>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal CompletedUnitAsyncFactory()
		{
		}

		public override FSharpAsync<Unit> Invoke(Unit unitVar)
		{
			return AsyncPrimitives.MakeAsync<Unit>(CompletedUnitActivation.SharedCompletedUnit);
		}

		internal static readonly CompletedUnitAsyncFactory SharedCompletedUnitFactory = new CompletedUnitAsyncFactory();
	}

	/// <summary>
	/// Binds a unit computation to a unit-taking continuation, so the continuation starts only
	/// after the computation has completed.
	/// </summary>
	[System.Serializable]
	internal sealed class BindUnitActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpAsync<Unit> computation;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal BindUnitActivation(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
		{
			this.computation = computation;
			this.binder = binder;
		}

		public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
		{
			return AsyncPrimitives.Bind(ctxt, computation, binder);
		}
	}

	/// <summary>
	/// Advances the shared progress counter for objectPath and reports a PartitioningSymbolFile
	/// status through the progress callback, but only under a condition.
	/// </summary>
	[System.Serializable]
	internal sealed class ProgressReportStep : FSharpFunc<Unit, FSharpAsync<Unit>>
	{
		public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

		public FSharpRef<ProgressIndex> progressIndex;

		public FilePath objectPath;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal ProgressReportStep(FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, FSharpRef<ProgressIndex> progressIndex, FilePath objectPath)
		{
			this.progress = progress;
			this.progressIndex = progressIndex;
			this.objectPath = objectPath;
		}

		public override FSharpAsync<Unit> Invoke(Unit unitVar)
		{
			// The increment happens before the check, so the check sees the new value. A report is
			// sent only when the incremented index reports HasCompleted.
			progressIndex.contents = progressIndex.contents.Increment;
			if (progressIndex.contents.HasCompleted)
			{
				// The callback's async is bound to a completed-unit step, so this step finishes
				// only after the report has run.
				FSharpAsync<Unit> computation = progress.Invoke(PackageCacheProcessingStatus.NewPartitioningSymbolFile(objectPath, progressIndex.contents));
				FSharpFunc<Unit, FSharpAsync<Unit>> binder = CompletedUnitAsyncFactory.SharedCompletedUnitFactory;
				return AsyncPrimitives.MakeAsync<Unit>(new BindUnitActivation(computation, binder));
			}
			// When HasCompleted is false, nothing is reported and the step completes at once with
			// unit.
			return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
		}
	}

	/// <summary>
	/// Same bind shape as BindUnitActivation: it runs computation first and then calls binder with
	/// its unit result.
	/// </summary>
	[System.Serializable]
	internal sealed class BindUnitStep : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpAsync<Unit> computation;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpFunc<Unit, FSharpAsync<Unit>> binder;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal BindUnitStep(FSharpAsync<Unit> computation, FSharpFunc<Unit, FSharpAsync<Unit>> binder)
		{
			this.computation = computation;
			this.binder = binder;
		}

		public override AsyncReturn Invoke(AsyncActivation<Unit> ctxt)
		{
			return AsyncPrimitives.Bind(ctxt, computation, binder);
		}
	}

	[System.Serializable]
	internal sealed partial class SymbolObjectWriter : FSharpFunc<Utf8JsonWriter, FSharpAsync<Unit>>
	{
		/// <summary>
		/// Async callback that receives PackageCacheProcessingStatus values. It is the same kind of
		/// callback that ProgressReportStep holds.
		/// </summary>
		public FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress;

		/// <summary>
		/// Shared mutable counter. Because it is a ref cell, any step holding the same instance
		/// sees and changes the same index.
		/// </summary>
		public FSharpRef<ProgressIndex> progressIndex;

		/// <summary>
		/// Symbol reference object held by this writer, stored alongside the path it belongs to.
		/// </summary>
		public SymbolReferenceObject symObj;

		public FilePath objectPath;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal SymbolObjectWriter(FSharpFunc<PackageCacheProcessingStatus, FSharpAsync<Unit>> progress, FSharpRef<ProgressIndex> progressIndex, SymbolReferenceObject symObj, FilePath objectPath)
		{
			this.progress = progress;
			this.progressIndex = progressIndex;
			this.symObj = symObj;
			this.objectPath = objectPath;
		}
	}
}
