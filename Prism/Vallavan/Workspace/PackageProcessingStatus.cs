/*
 * Represents the stage reached while reading a package as a tagged union of six cases, numbered 0
 * to 5 in the _tag field. Cases 0 to 4 carry no data, and each is one shared instance created once
 * in a static field. Case 5 is the nested ParsingPackageManifestResult subclass, which carries
 * either the parsed Module or the Exception that parsing raised. Callers test the case through Tag
 * or the Is properties. Equality and hashing use the tag and, for case 5, the carried result, and
 * WriteDescriptor turns a status into log text.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Vallavan.Basis;

namespace Vallavan.Workspace
{
    [Serializable]
    [RequireQualifiedAccess]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class PackageProcessingStatus : IEquatable<PackageProcessingStatus>, IStructuralEquatable
    {
        /// <summary>
        /// The only case that carries a value. Its constructor passes tag 5 to the base, which is
        /// what lets the base class cast any instance with Tag 5 to this type.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(PackageProcessingStatus.ParsingPackageManifestResultProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ParsingPackageManifestResult : PackageProcessingStatus
        {
            /// <summary>
            /// Holds either the Module read from the manifest or the Exception that stopped
            /// parsing. It is readonly, so the outcome is fixed at construction and equality and
            /// hashing cannot change afterwards.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpResult<Module, Exception> item;

            /// <summary>
            /// Internal, so code outside the assembly builds this case through
            /// NewParsingPackageManifestResult.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields, typeof(PackageProcessingStatus))]
            [DebuggerNonUserCode]
            internal ParsingPackageManifestResult(FSharpResult<Module, Exception> item) : base(5)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public FSharpResult<Module, Exception> Item
            {
                [DebuggerNonUserCode]
                get { return item; }
            }
        }

        /// <summary>
        /// The debugger shows this in place of a ParsingPackageManifestResult, exposing only Item
        /// while the raw field stays hidden.
        /// </summary>
        [SpecialName]
        internal class ParsingPackageManifestResultProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PackageProcessingStatus.ParsingPackageManifestResult _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields, typeof(PackageProcessingStatus))]
            [DebuggerNonUserCode]
            public ParsingPackageManifestResultProxy(PackageProcessingStatus.ParsingPackageManifestResult obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public FSharpResult<Module, Exception> Item
            {
                [DebuggerNonUserCode]
                get { return _obj.item; }
            }
        }

        /// <summary>
        /// Case number from 0 to 5, set once by the constructor. Tag, the Is properties, equality,
        /// hashing and WriteDescriptor all branch on it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields, typeof(PackageProcessingStatus))]
        [DebuggerNonUserCode]
        internal PackageProcessingStatus(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Each data-free case is a singleton: its static field is created once and its property
        /// returns that same object on every read. Two Starting values are therefore the same
        /// reference, though Equals still decides by tag.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PackageProcessingStatus _unique_Starting = new PackageProcessingStatus(0);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PackageProcessingStatus Starting
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get { return _unique_Starting; }
        }

        /// <summary>
        /// Each Is property is a plain tag test, so it holds for any instance carrying that tag.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsStarting
        {
            [DebuggerNonUserCode]
            get { return Tag == 0; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PackageProcessingStatus _unique_SeekingZipHeader = new PackageProcessingStatus(1);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PackageProcessingStatus SeekingZipHeader
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get { return _unique_SeekingZipHeader; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSeekingZipHeader
        {
            [DebuggerNonUserCode]
            get { return Tag == 1; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PackageProcessingStatus _unique_SearchingForPackageManifestFile = new PackageProcessingStatus(2);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PackageProcessingStatus SearchingForPackageManifestFile
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get { return _unique_SearchingForPackageManifestFile; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSearchingForPackageManifestFile
        {
            [DebuggerNonUserCode]
            get { return Tag == 2; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PackageProcessingStatus _unique_ExtracingPackageManifestFile = new PackageProcessingStatus(3);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PackageProcessingStatus ExtracingPackageManifestFile
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            get { return _unique_ExtracingPackageManifestFile; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsExtracingPackageManifestFile
        {
            [DebuggerNonUserCode]
            get { return Tag == 3; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PackageProcessingStatus _unique_ParsingPackageManifest = new PackageProcessingStatus(4);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PackageProcessingStatus ParsingPackageManifest
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            [DebuggerNonUserCode]
            get { return _unique_ParsingPackageManifest; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsParsingPackageManifest
        {
            [DebuggerNonUserCode]
            get { return Tag == 4; }
        }

        /// <summary>
        /// The only way from outside the assembly to build case 5. Each call allocates a new
        /// instance, unlike cases 0 to 4.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        [DebuggerNonUserCode]
        public static PackageProcessingStatus NewParsingPackageManifestResult(FSharpResult<Module, Exception> item)
        {
            return new PackageProcessingStatus.ParsingPackageManifestResult(item);
        }

        /// <summary>
        /// True for any instance made by NewParsingPackageManifestResult, whether its result is Ok
        /// or Error; read Item to tell which.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsParsingPackageManifestResult
        {
            [DebuggerNonUserCode]
            get { return Tag == 5; }
        }

        /// <summary>
        /// Read-only view of _tag. Use it or the Is properties rather than type tests, since cases
        /// 0 to 4 all share the base type.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get { return _tag; }
        }

        /// <summary>
        /// Feeds the DebuggerDisplay attributes on this class and its case subclass, formatting the
        /// value with F# structured printing.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PackageProcessingStatus, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Render this union case to a string.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PackageProcessingStatus, string>, Unit, string, string, PackageProcessingStatus>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Cases 0 to 4 hash to their tag, so Starting hashes to 0 and ParsingPackageManifest to 4.
        /// For case 5, num is 5, so (5 &lt;&lt; 6) + (5 &gt;&gt; 2) = 320 + 1 = 321. That 321 is
        /// added to the result's hash under comp and to a fixed constant, and the sum wraps on
        /// overflow because C# arithmetic is unchecked by default.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null) {
                int num = 0;
                if (Tag == 5)
                {
                    ParsingPackageManifestResult _unique_ParsingPackageManifestResult = (ParsingPackageManifestResult)this;
                    num = 5;
                    return -1640531527 + (_unique_ParsingPackageManifestResult.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                }

                return _tag;
            }

            return 0;
        }

        /// <summary>
        /// Delegates to the comparer overload with F#'s generic equality comparer, so the plain
        /// hash and the comparer-based hash give the same number.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two statuses are equal only when their tags match; for case 5 the carried results must
        /// also be equal under comp. A null argument gives false.
        /// </summary>
        public bool Equals(PackageProcessingStatus obj, IEqualityComparer comp)
        {
            if (this != null) {
                if ((object)obj != null) {
                    if (_tag == obj._tag)
                    {
                        if (Tag == 5)
                        {
                            // Both casts hold because the tags were just found equal, and tag 5 is
                            // set only by the ParsingPackageManifestResult constructor.
                            ParsingPackageManifestResult _unique_ParsingPackageManifestResult = (ParsingPackageManifestResult)this;
                            ParsingPackageManifestResult _unique_ParsingPackageManifestResult2 = (ParsingPackageManifestResult)obj;
                            return _unique_ParsingPackageManifestResult.item.Equals((object)_unique_ParsingPackageManifestResult2.item, comp);
                        }

                        return true;
                    }

                    return false;
                }

                return false;
            }

            return (object)obj == null;
        }

        /// <summary>
        /// Any argument that is not a PackageProcessingStatus, null included, gives false without
        /// reaching the typed overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is PackageProcessingStatus packageProcessingStatus) {
                return Equals(packageProcessingStatus, comp);
            }

            return false;
        }

        /// <summary>
        /// Writes a short readable description of the current case to writer. A tag outside 0 to 5
        /// matches no branch and writes nothing.
        /// </summary>
        public void WriteDescriptor(ILogWriter writer)
        {
            switch (Tag) {
                case 0:
                {
                    writer.Text("Starting");
                    break;
                }
                case 1:
                {
                    writer.Text("Seeking zip header");
                    break;
                }
                case 2:
                {
                    writer.Text("Searching for package manifest file");
                    break;
                }
                case 3:
                {
                    writer.Text("Extracting package manifest file");
                    break;
                }
                case 4:
                {
                    writer.Text("Parsing package manifest");
                    break;
                }
                case 5:
                {
                    // The cast is valid because only ParsingPackageManifestResult passes tag 5 to
                    // the base constructor.
                    var unique_ParsingPackageManifestResult0 = (ParsingPackageManifestResult)this;
                    var moduleValue = unique_ParsingPackageManifestResult0.item;
                    // On success, the module's id, publisher and name are logged as named values
                    // between the two text pieces. On failure, only the exception message is
                    // logged, not its type or stack trace.
                    if (moduleValue.IsOk) {
                        Module module = moduleValue.ResultValue;
                        writer.Text("Parsing package manifest ");
                        writer.Var("id", module.id);
                        writer.Var("publisher", module.publisher);
                        writer.Var("name", module.name);
                        writer.Text(" ok");
                    }
                    else {
                        var exn = moduleValue.ErrorValue;
                        writer.Text("Package manifest parse error ");
                        writer.Var("error", exn.Message);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Follows the same tag-then-item check as the comparer overload, but case 5 compares the
        /// results with F#'s generic equality. The IEquatable and object Equals paths reach this
        /// overload.
        /// </summary>
        public bool Equals(PackageProcessingStatus obj)
        {
            if (this != null) {
                if ((object)obj != null) {
                    if (_tag == obj._tag)
                    {
                        if (Tag == 5)
                        {
                            ParsingPackageManifestResult _unique_ParsingPackageManifestResult = (ParsingPackageManifestResult)this;
                            ParsingPackageManifestResult _unique_ParsingPackageManifestResult2 = (ParsingPackageManifestResult)obj;
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpResult<Module, Exception>>(_unique_ParsingPackageManifestResult.item, _unique_ParsingPackageManifestResult2.item);
                        }

                        return true;
                    }

                    return false;
                }

                return false;
            }

            return (object)obj == null;
        }

        /// <summary>
        /// Non-status arguments, null included, return false before the typed overload runs, so
        /// this agrees with the parameterless GetHashCode for equal statuses.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is PackageProcessingStatus packageProcessingStatus) {
                return Equals(packageProcessingStatus);
            }

            return false;
        }
    }
}
