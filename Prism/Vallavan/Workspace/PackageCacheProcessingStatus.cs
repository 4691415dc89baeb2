/*
 * Models one step of package cache processing as a closed set of six cases, each a nested subclass
 * or a shared instance, told apart by the integer tag passed to the base constructor. Callers
 * create values through the static New* factories and the MountedPackage property. To read a
 * payload they branch on Tag or an Is* property and then downcast to the matching nested class.
 * WriteDescriptor turns a status into log text the same way, switching on the tag and casting, so
 * each tag and its subclass must stay paired. Equality and hashing pass the instance to
 * GenericOperators helpers; the Equals overload that takes a comparer checks the tags itself
 * first.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Support;

namespace Vallavan.Workspace;

[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[RequireQualifiedAccess]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public class PackageCacheProcessingStatus : IEquatable<PackageCacheProcessingStatus>, IStructuralEquatable
{
    /// <summary>
    /// Case number fixed at construction: 0 PackageProcessing, 1 PackageTransactionCommit, 2
    /// ExtractingPackageFiles, 3 ExtractingPackageFile, 4 PartitioningSymbolFile, 5 MountedPackage.
    /// The Is* properties, Equals and WriteDescriptor all read it. A subclass passing the wrong
    /// number to base would be cast to the wrong type in WriteDescriptor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
    internal PackageCacheProcessingStatus(int _tag) => this._tag = _tag;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsPackageProcessing => this.Tag == 0;

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static PackageCacheProcessingStatus NewPackageProcessing(PackageProcessingStatus item) => new PackageCacheProcessingStatus.PackageProcessing(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsPackageTransactionCommit => this.Tag == 1;

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static PackageCacheProcessingStatus NewPackageTransactionCommit(FSharpResult<PackageCommit, Exception> item) => new PackageCacheProcessingStatus.PackageTransactionCommit(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsExtractingPackageFiles => this.Tag == 2;

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static PackageCacheProcessingStatus NewExtractingPackageFiles(int item) => new PackageCacheProcessingStatus.ExtractingPackageFiles(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsExtractingPackageFile => this.Tag == 3;

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    public static PackageCacheProcessingStatus NewExtractingPackageFile(FilePath item1, ProgressIndex item2) => new PackageCacheProcessingStatus.ExtractingPackageFile(item1, item2);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsPartitioningSymbolFile => this.Tag == 4;

    [DebuggerNonUserCode]
    [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
    public static PackageCacheProcessingStatus NewPartitioningSymbolFile(FilePath _objectPath, ProgressIndex item2) => new PackageCacheProcessingStatus.PartitioningSymbolFile(_objectPath, item2);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static PackageCacheProcessingStatus MountedPackage
    {
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        get => _unique_MountedPackage;
    }

    /// <summary>
    /// Built directly from the base class with tag 5 rather than through a nested subclass, and
    /// created once when the type initializes.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly PackageCacheProcessingStatus _unique_MountedPackage = new PackageCacheProcessingStatus(5);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsMountedPackage => this.Tag == 5;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag => this._tag;

    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
        // Uses a different format specification from ToString, so the text shown in the debugger
        // can differ from what ToString returns.
        var func = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PackageCacheProcessingStatus, string>>(new PrintfFormat<FSharpFunc<PackageCacheProcessingStatus, string>, Unit, string, string, string>("%+0.8A"));
        return func.Invoke(this);
    }

    public override string ToString()
    {
        // Formats the value with F# structured printing ("%+A"), which renders the case name
        // together with its payload.
        var func = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PackageCacheProcessingStatus, string>>(new PrintfFormat<FSharpFunc<PackageCacheProcessingStatus, string>, Unit, string, string, PackageCacheProcessingStatus>("%+A"));
        return func.Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // The parameterless GetHashCode below passes F#'s generic equality comparer here, so both
        // overloads give the same hash for the same value.
        return this != null ? GenericOperators.GetStatusHashCode(comp, this, null) : 0;
    }

    /// <summary>
    /// Sealed so the nested case classes cannot replace hashing; it must stay consistent with
    /// Equals.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(PackageCacheProcessingStatus obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Differing tags return false before the helper runs. For example,
                // ExtractingPackageFiles(3) compared with MountedPackage stops at 2 != 5 and never
                // reaches payload comparison.
                int tag = obj._tag;
                return this._tag == tag && GenericOperators.StatusEqualsUsing(this, obj, comp, null);
            }
            return false;
        }
        // Reached only when this is null; two nulls count as equal, and null against any instance
        // does not.
        return (obj != null) ? false : true;
    }

    /// <summary>
    /// Any object that is not a PackageCacheProcessingStatus, null included, is unequal rather than
    /// an error.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => obj is PackageCacheProcessingStatus ? Equals((PackageCacheProcessingStatus)obj, comp) : false;

    public void WriteDescriptor(ILogWriter writer)
    {
        // Each branch downcasts to the subclass for its tag. The cast holds only because each
        // nested constructor passes its own fixed tag to base.
        switch (this.Tag)
        {
            case 0:
                {
                    PackageCacheProcessingStatus.PackageProcessing packageProcessing = (PackageCacheProcessingStatus.PackageProcessing)this;
                    // Delegates to the wrapped status, so the text for this case comes entirely
                    // from that status's own WriteDescriptor.
                    packageProcessing.item.WriteDescriptor(writer);
                    break;
                }
            case 1:
                // Writes fixed text and reads nothing from the Result payload.
                writer.Text("Package transaction commit ok");
                break;
            case 2:
                {
                    PackageCacheProcessingStatus.ExtractingPackageFiles extractingPackageFiles = (PackageCacheProcessingStatus.ExtractingPackageFiles)this;
                    int item = extractingPackageFiles.item;
                    // For a payload of 12 this writes "Extracting ", then the variable count = 12,
                    // then " files from package".
                    writer.Text("Extracting ");
                    writer.Var("count", item);
                    writer.Text(" files from package");
                    break;
                }
            case 3:
                {
                    PackageCacheProcessingStatus.ExtractingPackageFile extractingPackageFile = (PackageCacheProcessingStatus.ExtractingPackageFile)this;
                    // Only the file's Name and the progress percentage string are logged; the rest
                    // of the FilePath and ProgressIndex does not reach the writer.
                    ProgressIndex progressIndex = extractingPackageFile.item2;
                    FilePath filePath = extractingPackageFile.item1;
                    writer.Text("Extracing package file ");
                    writer.Var("percentage", progressIndex.PercentageString);
                    writer.Text(": ");
                    writer.Var("path", filePath.Name);
                    break;
                }
            case 4:
                {
                    PackageCacheProcessingStatus.PartitioningSymbolFile partitioningSymbolFile = (PackageCacheProcessingStatus.PartitioningSymbolFile)this;
                    ProgressIndex progressIndex = partitioningSymbolFile.item2;
                    // The path comes from the _objectPath field; the output has the same shape as
                    // the tag 3 branch with a different lead-in text.
                    FilePath filePath = partitioningSymbolFile._objectPath;
                    writer.Text("Partitioning symbol file ");
                    writer.Var("percentage", progressIndex.PercentageString);
                    writer.Text(": ");
                    writer.Var("path", filePath.Name);
                    break;
                }
            // Handles tag 5 (MountedPackage) and also catches any tag not listed above.
            default:
                writer.Text("Mounted package");
                break;
        }
    }

    public bool Equals(PackageCacheProcessingStatus obj)
    {
        if (this != null)
        {
            // Unlike the comparer overload, this one does not compare tags itself and leaves the
            // whole comparison to the helper.
            return (obj != null) && GenericOperators.StatusEquals(this, obj, null);
        }
        return (obj != null) ? false : true;
    }

    /// <summary>
    /// Sealed and paired with the sealed GetHashCode, so all cases share one definition of
    /// equality.
    /// </summary>
    public sealed override bool Equals(object obj) => obj is PackageCacheProcessingStatus ? Equals((PackageCacheProcessingStatus)obj) : false;

    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [SpecialName]
    [DebuggerTypeProxy(typeof(PackageProcessingDebugView))]
    public class PackageProcessing : PackageCacheProcessingStatus
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly PackageProcessingStatus item;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        internal PackageProcessing(PackageProcessingStatus item) : base(0) => this.item = item;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public PackageProcessingStatus Item => this.item;
    }

    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [SpecialName]
    [DebuggerTypeProxy(typeof(PackageTransactionCommitDebugView))]
    public class PackageTransactionCommit : PackageCacheProcessingStatus
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpResult<PackageCommit, Exception> item;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        internal PackageTransactionCommit(FSharpResult<PackageCommit, Exception> item) : base(1) => this.item = item;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public FSharpResult<PackageCommit, Exception> Item => this.item;
    }

    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ExtractingPackageFilesDebugView))]
    public class ExtractingPackageFiles : PackageCacheProcessingStatus
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        internal ExtractingPackageFiles(int item) : base(2) => this.item = item;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public int Item => this.item;
    }

    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ExtractingPackageFileDebugView))]
    public class ExtractingPackageFile : PackageCacheProcessingStatus
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FilePath item1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ProgressIndex item2;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        internal ExtractingPackageFile(FilePath item1, ProgressIndex item2) : base(3)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        public FilePath Item1 => this.item1;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
        public ProgressIndex Item2 => this.item2;
    }

    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [SpecialName]
    [DebuggerTypeProxy(typeof(PartitioningSymbolFileDebugView))]
    public class PartitioningSymbolFile : PackageCacheProcessingStatus
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FilePath _objectPath;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ProgressIndex item2;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        internal PartitioningSymbolFile(FilePath _objectPath, ProgressIndex item2) : base(4)
        {
            this._objectPath = _objectPath;
            this.item2 = item2;
        }

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
        public FilePath objectPath => this._objectPath;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
        public ProgressIndex Item2 => this.item2;
    }

    [SpecialName]
    internal class PackageProcessingDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PackageCacheProcessingStatus.PackageProcessing _obj;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        public PackageProcessingDebugView(PackageCacheProcessingStatus.PackageProcessing obj) => this._obj = obj;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public PackageProcessingStatus Item => this._obj.item;
    }

    [SpecialName]
    internal class PackageTransactionCommitDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PackageCacheProcessingStatus.PackageTransactionCommit _obj;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        public PackageTransactionCommitDebugView(PackageCacheProcessingStatus.PackageTransactionCommit obj) => this._obj = obj;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public FSharpResult<PackageCommit, Exception> Item => this._obj.item;
    }

    [SpecialName]
    internal class ExtractingPackageFilesDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PackageCacheProcessingStatus.ExtractingPackageFiles _obj;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        public ExtractingPackageFilesDebugView(PackageCacheProcessingStatus.ExtractingPackageFiles obj) => this._obj = obj;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public int Item => this._obj.item;
    }

    [SpecialName]
    internal class ExtractingPackageFileDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PackageCacheProcessingStatus.ExtractingPackageFile _obj;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        public ExtractingPackageFileDebugView(PackageCacheProcessingStatus.ExtractingPackageFile obj) => this._obj = obj;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        public FilePath Item1 => this._obj.item1;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
        public ProgressIndex Item2 => this._obj.item2;
    }

    [SpecialName]
    internal class PartitioningSymbolFileDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PackageCacheProcessingStatus.PartitioningSymbolFile _obj;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PackageCacheProcessingStatus))]
        public PartitioningSymbolFileDebugView(PackageCacheProcessingStatus.PartitioningSymbolFile obj) => this._obj = obj;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
        public FilePath objectPath => this._obj._objectPath;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
        public ProgressIndex Item2 => this._obj.item2;
    }
}
