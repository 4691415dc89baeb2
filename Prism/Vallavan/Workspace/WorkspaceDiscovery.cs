/*
 * Models the discovery events of a workspace as a closed set of five cases, told apart by an
 * integer tag: two module cases that carry data in nested subclasses, and three data-less markers
 * served from shared instances. Callers build events through the New* factories or the static
 * marker properties, then branch on Tag or the Is* properties. Descriptor, Path and the TryGet*
 * helpers switch on the tag and cast to the matching subclass to read its fields. Equality and
 * hashing defer to the Support.WorkspaceDiscoveryOperations helpers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Vallavan.FileSystem;

namespace Vallavan.Workspace
{
    /// <summary>
    /// Discriminated union representing workspace discovery events.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class WorkspaceDiscovery : IEquatable<WorkspaceDiscovery>, IStructuralEquatable
    {
        /// <summary>
        /// Case tag: 0 for WorkspaceModule, 1 for PackageModule, 2 to 4 for the marker cases. It is
        /// set once in the constructor, and every Is* property and switch in this class reads it.
        /// </summary>
        internal readonly int _tag;

        /// <summary>
        /// The cases with no data are returned from these shared instances, so the static marker
        /// properties never allocate a new object.
        /// </summary>
        internal static readonly WorkspaceDiscovery _unique_ModuleDiscoveryCompleted = new WorkspaceDiscovery(2);
        internal static readonly WorkspaceDiscovery _unique_ModuleResolutionCompleted = new WorkspaceDiscovery(3);
        internal static readonly WorkspaceDiscovery _unique_Stopped = new WorkspaceDiscovery(4);

        /// <summary>
        /// Internal, so subclasses pass 0 or 1 and the static fields pass 2 to 4. Code outside the
        /// assembly can only obtain events through the factories and properties.
        /// </summary>
        internal WorkspaceDiscovery(int tag)
        {
            _tag = tag;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static WorkspaceDiscovery NewWorkspaceModule(FilePath item1, long item2, DateTimeOffset item3, FSharpList<PackagePathSettingResolution> item4, FSharpResult<Module, Exception> item5)
        {
            // Returns the nested subclass typed as the base, so callers see the union type and
            // must check Tag before casting back.
            return new WorkspaceModule(item1, item2, item3, item4, item5);
        }

        public bool IsWorkspaceModule
        {
            get { return Tag == 0; }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static WorkspaceDiscovery NewPackageModule(FilePath item1, long item2, DateTimeOffset item3, FSharpOption<NavxManifestSource> item4, FSharpOption<PackageSignature> item5, PackagePathSettingResolution item6, FSharpResult<Module, Exception> item7)
        {
            // The result argument becomes item7 here, not item5 as in the workspace case, because
            // two optional values and a single resolution come before it.
            return new PackageModule(item1, item2, item3, item4, item5, item6, item7);
        }

        public bool IsPackageModule
        {
            get { return Tag == 1; }
        }

        public static WorkspaceDiscovery ModuleDiscoveryCompleted
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            get { return _unique_ModuleDiscoveryCompleted; }
        }

        public bool IsModuleDiscoveryCompleted
        {
            get { return Tag == 2; }
        }

        public static WorkspaceDiscovery ModuleResolutionCompleted
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            get { return _unique_ModuleResolutionCompleted; }
        }

        public bool IsModuleResolutionCompleted
        {
            get { return Tag == 3; }
        }

        public static WorkspaceDiscovery Stopped
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            get { return _unique_Stopped; }
        }

        public bool IsStopped
        {
            get { return Tag == 4; }
        }

        /// <summary>
        /// The Is* properties and every switch below read this property rather than the field
        /// directly.
        /// </summary>
        public int Tag
        {
            get { return _tag; }
        }

        public override string ToString()
        {
            // Formats with the "%+A" structured printer, so the output shows the case and its
            // fields rather than just the type name.
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<WorkspaceDiscovery, string>, Unit, string, string, WorkspaceDiscovery>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Hashing is done entirely by the Support helper with the given comparer. It is kept
            // alongside Equals(WorkspaceDiscovery, IEqualityComparer) so that equal values hash
            // alike.
            return Support.WorkspaceDiscoveryOperations.ComputeHashCode(comp, this, null);
        }

        public sealed override int GetHashCode()
        {
            // Uses the generic equality comparer from LanguagePrimitives. The override is sealed
            // so no subclass can change hashing apart from the sealed Equals below.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(WorkspaceDiscovery obj, IEqualityComparer comp)
        {
            return Support.WorkspaceDiscoveryOperations.ValuesEqualWithComparer(this, obj, comp, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as-cast returns null both for a null argument and for any other type, and both
            // end as false.
            WorkspaceDiscovery other = obj as WorkspaceDiscovery;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Gets the descriptor string for this discovery event.
        /// </summary>
        public string Descriptor
        {
            get
            {
                // Tag 0 has no case label and falls to the default branch. For example, a
                // PackageModule whose path has Name "lib" yields "PackageModule[lib]", and a
                // Stopped event yields "Stopped".
                switch (Tag)
                {
                    case 1:
                        return "PackageModule[" + ((PackageModule)this).item1.Name + "]";
                    case 2:
                        return "ModuleDiscoveryCompleted";
                    case 3:
                        return "ModuleResolutionCompleted";
                    case 4:
                        return "Stopped";
                    default:
                        return "WorkspaceModule[" + ((WorkspaceModule)this).item1.Name + "]";
                }
            }
        }

        /// <summary>
        /// Gets the file path associated with this discovery, if applicable.
        /// </summary>
        public FSharpOption<FilePath> Path
        {
            get
            {
                // Only the two module cases carry a path, taken from item1 of either subclass. The
                // three marker tags share one None branch.
                switch (Tag)
                {
                    case 1:
                        return FSharpOption<FilePath>.Some(((PackageModule)this).item1);
                    case 2:
                    case 3:
                    case 4:
                        return FSharpOption<FilePath>.None;
                    default:
                        return FSharpOption<FilePath>.Some(((WorkspaceModule)this).item1);
                }
            }
        }

        public FSharpOption<T> TryGetWorkspaceModuleDetail<T>(FSharpFunc<Tuple<FilePath, long, DateTimeOffset, Module>, FSharpOption<T>> selector)
        {
            // Only tag 0 qualifies. A PackageModule returns None here even when its result is Ok.
            if (Tag == 0)
            {
                WorkspaceModule workspaceModule = (WorkspaceModule)this;
                FSharpResult<Module, Exception> result = workspaceModule.item5;
                // On an Error result the selector is never invoked and the exception is not
                // surfaced. Callers that need it must read Item5 directly.
                if (!result.IsOk)
                {
                    return FSharpOption<T>.None;
                }
                return selector.Invoke(new Tuple<FilePath, long, DateTimeOffset, Module>(
                    workspaceModule.item1, workspaceModule.item2, workspaceModule.item3, result.ResultValue));
            }
            return FSharpOption<T>.None;
        }

        public FSharpOption<T> TryGetModuleDetail<T>(FSharpFunc<Tuple<FilePath, long, DateTimeOffset, Module>, FSharpOption<T>> selector)
        {
            // Shared by both module cases. Each branch copies the common path, long and timestamp
            // fields and picks that case's result field (item5 or item7). The package-only
            // manifest, signature and resolution fields are not passed to the selector.
            FilePath path;
            long size;
            DateTimeOffset timestamp;
            FSharpResult<Module, Exception> result;
            switch (Tag)
            {
                case 0:
                {
                    WorkspaceModule workspaceModule = (WorkspaceModule)this;
                    path = workspaceModule.item1;
                    size = workspaceModule.item2;
                    timestamp = workspaceModule.item3;
                    result = workspaceModule.item5;
                    break;
                }
                case 1:
                {
                    PackageModule packageModule = (PackageModule)this;
                    path = packageModule.item1;
                    size = packageModule.item2;
                    timestamp = packageModule.item3;
                    result = packageModule.item7;
                    break;
                }
                default:
                    return FSharpOption<T>.None;
            }
            // Same rule as the workspace-only variant: an Error result gives None without calling
            // the selector, so the selector only ever sees a loaded Module.
            if (!result.IsOk)
            {
                return FSharpOption<T>.None;
            }
            return selector.Invoke(new Tuple<FilePath, long, DateTimeOffset, Module>(path, size, timestamp, result.ResultValue));
        }

        public FSharpOption<Module> TryGetModule
        {
            // Reuses one selector instance from Support instead of allocating one per call. Tags 2
            // to 4 and Error results give None regardless of what the selector does.
            get { return TryGetModuleDetail<Module>(Support.WorkspaceDiscoveryOperations.SomeModuleSelector.Instance); }
        }

        public bool Equals(WorkspaceDiscovery obj)
        {
            if (obj != null)
            {
                // Comparing tags first stops events of different cases before the Support helper
                // compares any fields.
                if (_tag == obj._tag)
                {
                    return Support.WorkspaceDiscoveryOperations.ValuesEqual(this, obj, null);
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Sealed so the object overload always routes to the typed Equals. Null or a
        /// non-WorkspaceDiscovery argument gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            WorkspaceDiscovery other = obj as WorkspaceDiscovery;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        [Serializable]
        public class WorkspaceModule : WorkspaceDiscovery
        {
            internal readonly FilePath item1;
            internal readonly long item2;
            internal readonly DateTimeOffset item3;
            internal readonly FSharpList<PackagePathSettingResolution> item4;
            internal readonly FSharpResult<Module, Exception> item5;

            internal WorkspaceModule(FilePath item1, long item2, DateTimeOffset item3, FSharpList<PackagePathSettingResolution> item4, FSharpResult<Module, Exception> item5)
                : base(0)
            {
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
                this.item4 = item4;
                this.item5 = item5;
            }

            /// <summary>
            /// The two numbers in each Field mapping are the case index and the field position.
            /// They must stay in step with the constructor's parameter order, for example (0, 4)
            /// for the result.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public FilePath Item1
            {
                get { return item1; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            public long Item2
            {
                get { return item2; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            public DateTimeOffset Item3
            {
                get { return item3; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
            public FSharpList<PackagePathSettingResolution> Item4
            {
                get { return item4; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 4)]
            public FSharpResult<Module, Exception> Item5
            {
                get { return item5; }
            }
        }

        [Serializable]
        public class PackageModule : WorkspaceDiscovery
        {
            internal readonly FilePath item1;
            internal readonly long item2;
            internal readonly DateTimeOffset item3;
            internal readonly FSharpOption<NavxManifestSource> item4;
            internal readonly FSharpOption<PackageSignature> item5;
            /// <summary>
            /// A single resolution here, whereas WorkspaceModule keeps an FSharpList of them in
            /// item4.
            /// </summary>
            internal readonly PackagePathSettingResolution item6;
            internal readonly FSharpResult<Module, Exception> item7;

            internal PackageModule(FilePath item1, long item2, DateTimeOffset item3, FSharpOption<NavxManifestSource> item4, FSharpOption<PackageSignature> item5, PackagePathSettingResolution item6, FSharpResult<Module, Exception> item7)
                : base(1)
            {
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
                this.item4 = item4;
                this.item5 = item5;
                this.item6 = item6;
                this.item7 = item7;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public FilePath Item1
            {
                get { return item1; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            public long Item2
            {
                get { return item2; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            public DateTimeOffset Item3
            {
                get { return item3; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 3)]
            public FSharpOption<NavxManifestSource> Item4
            {
                get { return item4; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 4)]
            public FSharpOption<PackageSignature> Item5
            {
                get { return item5; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 5)]
            public PackagePathSettingResolution Item6
            {
                get { return item6; }
            }

            /// <summary>
            /// Position (1, 6) marks the result as the last of seven fields. TryGetModuleDetail
            /// reads this field for tag 1.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 6)]
            public FSharpResult<Module, Exception> Item7
            {
                get { return item7; }
            }
        }
    }
}
