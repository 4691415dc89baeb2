/*
 * Supplies structural hashing and equality for the two cases of WorkspaceDiscovery (tag 0
 * WorkspaceModule, tag 1 PackageModule), plus a function object that turns a
 * path/size/timestamp/module tuple into Some of the module. ComputeHashCode seeds a running hash
 * with the case tag and folds each field into it, last field first, so values of different cases
 * rarely collide. ValuesEqualWithComparer rejects a null or differently tagged other before
 * dispatching on the tag, and hands tag 1 to PackageModuleEquals. ValuesEqual walks the same
 * fields without a comparer and does no null or tag check of its own. Every comparison stops at
 * the first field that differs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Serilog;
using Serilog.Events;
using Vallavan;
using Vallavan.FileSystem;
using Vallavan.Syntax;

namespace Support
{
    internal static class WorkspaceDiscoveryOperations
    {
        /// <summary>
        /// Builds the hash as hash = -1640531527 + (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt;
        /// 2)) for each field, from the highest-numbered item down to item1. Field hashes come from
        /// the supplied comparer, so the result agrees with ValuesEqualWithComparer under that same
        /// comparer. The unit argument is not read.
        /// </summary>
        internal static int ComputeHashCode(System.Collections.IEqualityComparer comp, Vallavan.Workspace.WorkspaceDiscovery discovery, Microsoft.FSharp.Core.Unit unitVar)
        {
            int hash = 0;
            switch (discovery.Tag)
            {
                case 0:
                {
                    Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule workspaceModule = (Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule)discovery;

                    // The tag is the starting seed, so a WorkspaceModule and a PackageModule with
                    // matching shared fields still start from different values.
                    hash = 0;
                    int resultSeed = -1640531527;
                    Microsoft.FSharp.Core.FSharpResult<Vallavan.Workspace.Module, System.Exception> result = workspaceModule.item5;
                    // With hash = 0, both shift terms are 0, so after this step hash is just
                    // -1640531527 plus the result's hash. Integer overflow wraps, since the code
                    // runs unchecked by default.
                    hash = resultSeed + (result.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    hash = -1640531527 + (workspaceModule.item4.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTimeOffset>(comp, workspaceModule.item3) + ((hash << 6) + (hash >> 2)));
                    int sizeSeed = -1640531527;
                    long size = workspaceModule.item2;
                    // The 64-bit size is folded to 32 bits by XOR-ing its low and high halves. For
                    // example, 4294967298 has low half 2 and high half 1, which gives 3.
                    hash = sizeSeed + (((int)size ^ (int)(size >> 32)) + ((hash << 6) + (hash >> 2)));
                    int pathSeed = -1640531527;
                    Vallavan.FileSystem.FilePath path = workspaceModule.item1;
                    hash = pathSeed + (path.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                case 1:
                {
                    Vallavan.Workspace.WorkspaceDiscovery.PackageModule packageModule = (Vallavan.Workspace.WorkspaceDiscovery.PackageModule)discovery;

                    // The seed of 1 makes the first mixing step add (1 << 6) + (1 >> 2) = 64 on
                    // top of the first field hash.
                    hash = 1;
                    int resultSeed = -1640531527;
                    Microsoft.FSharp.Core.FSharpResult<Vallavan.Workspace.Module, System.Exception> result = packageModule.item7;
                    hash = resultSeed + (result.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    hash = -1640531527 + (packageModule.item6.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    // Optional fields go through the generic hash with the comparer, so both None
                    // and Some values produce a hash without a separate null check.
                    hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<Vallavan.Workspace.PackageSignature>>(comp, packageModule.item5) + ((hash << 6) + (hash >> 2)));
                    hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<Vallavan.Workspace.NavxManifestSource>>(comp, packageModule.item4) + ((hash << 6) + (hash >> 2)));
                    hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTimeOffset>(comp, packageModule.item3) + ((hash << 6) + (hash >> 2)));
                    int sizeSeed = -1640531527;
                    long size = packageModule.item2;
                    hash = sizeSeed + (((int)size ^ (int)(size >> 32)) + ((hash << 6) + (hash >> 2)));
                    int pathSeed = -1640531527;
                    Vallavan.FileSystem.FilePath path = packageModule.item1;
                    hash = pathSeed + (path.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                // For any tag other than 0 or 1 there are no fields to mix, so the tag itself is
                // the hash.
                default:
                    return discovery._tag;
            }
        }

        /// <summary>
        /// Compares two PackageModule values field by field, from item1 to item7. It casts both
        /// arguments without checking, so callers must already know that both are non-null and have
        /// tag 1, as ValuesEqualWithComparer does before calling it.
        /// </summary>
        internal static bool PackageModuleEquals(Vallavan.Workspace.WorkspaceDiscovery discovery, Vallavan.Workspace.WorkspaceDiscovery other, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
        {
            Vallavan.Workspace.WorkspaceDiscovery.PackageModule first = (Vallavan.Workspace.WorkspaceDiscovery.PackageModule)discovery;

            Vallavan.Workspace.WorkspaceDiscovery.PackageModule second = (Vallavan.Workspace.WorkspaceDiscovery.PackageModule)other;

            Vallavan.FileSystem.FilePath firstPath = first.item1;
            Vallavan.FileSystem.FilePath secondPath = second.item1;
            if (firstPath.Equals(secondPath, comp))
            {
                // Sizes are plain longs, so they are compared with == rather than through the
                // comparer.
                if (first.item2 == second.item2)
                {
                    // This nested conditional checks the timestamp, manifest source option,
                    // signature option, item6 and finally the result in that order. It yields
                    // false as soon as one pair differs, so later fields are only compared when
                    // all earlier ones match.
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTimeOffset>(comp, first.item3, second.item3) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<Vallavan.Workspace.NavxManifestSource>>(comp, first.item4, second.item4) ? Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<Vallavan.Workspace.PackageSignature>>(comp, first.item5, second.item5) ? first.item6.Equals(second.item6, comp) ? first.item7.Equals(second.item7, comp) : false : false : false : false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Entry point for comparer-based equality. It reads discovery's tag directly, so discovery
        /// must be non-null, while a null other simply yields false.
        /// </summary>
        internal static bool ValuesEqualWithComparer(Vallavan.Workspace.WorkspaceDiscovery discovery, Vallavan.Workspace.WorkspaceDiscovery other, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (other != null)
            {
                int firstTag = discovery._tag;
                int secondTag = other._tag;
                // Values with different tags are never equal, and this check makes the unchecked
                // casts below valid.
                if (firstTag == secondTag)
                {
                    switch (discovery.Tag)
                    {
                        case 0:
                        {
                            Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule first = (Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule)discovery;

                            Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule second = (Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule)other;

                            Vallavan.FileSystem.FilePath firstPath = first.item1;
                            Vallavan.FileSystem.FilePath secondPath = second.item1;
                            // The path comes first, so two WorkspaceModules at different paths are
                            // rejected without looking at the list or the result.
                            if (firstPath.Equals(secondPath, comp))
                            {
                                if (first.item2 == second.item2)
                                {
                                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTimeOffset>(comp, first.item3, second.item3))
                                    {
                                        Microsoft.FSharp.Collections.FSharpList<Vallavan.Workspace.PackagePathSettingResolution> firstResolutions = first.item4;
                                        Microsoft.FSharp.Collections.FSharpList<Vallavan.Workspace.PackagePathSettingResolution> secondResolutions = second.item4;
                                        // Passing the comparer into the list's Equals makes the
                                        // elements compare under the same rules as the enclosing
                                        // call.
                                        if (firstResolutions.Equals(secondResolutions, comp))
                                        {
                                            Microsoft.FSharp.Core.FSharpResult<Vallavan.Workspace.Module, System.Exception> firstResult = first.item5;
                                            Microsoft.FSharp.Core.FSharpResult<Vallavan.Workspace.Module, System.Exception> secondResult = second.item5;
                                            // The result field is last and decides the outcome
                                            // once every other field matches, so the Ok and Error
                                            // cases compare through the result's own structural
                                            // equality.
                                            return firstResult.Equals(secondResult, comp);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        case 1:
                        {
                            // A null unit argument is enough here, because PackageModuleEquals
                            // never reads it.
                            return PackageModuleEquals(discovery, other, comp, null);
                        }
                        default:
                            // Any other tag has no fields, so equal tags mean equal values.
                            return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Equality without a comparer, using the ER (equivalence-relation) form of F# generic
        /// equality for the composite fields. Unlike ValuesEqualWithComparer, it casts other
        /// straight to discovery's case. Callers must pass a non-null other of the same case, or
        /// the cast or the item1 access throws.
        /// </summary>
        internal static bool ValuesEqual(Vallavan.Workspace.WorkspaceDiscovery discovery, Vallavan.Workspace.WorkspaceDiscovery other, Microsoft.FSharp.Core.Unit unitVar)
        {
            switch (discovery.Tag)
            {
                case 0:
                {
                    Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule first = (Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule)discovery;

                    Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule second = (Vallavan.Workspace.WorkspaceDiscovery.WorkspaceModule)other;

                    Vallavan.FileSystem.FilePath path = first.item1;
                    // Both path and item6 use their parameterless Equals here, which matches the
                    // ER variant used for the other fields.
                    if (path.Equals(second.item1))
                    {
                        if (first.item2 == second.item2)
                        {
                            // The ER intrinsic treats the comparison as an equivalence relation
                            // and is used here for the timestamp, the list and the result alike.
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.DateTimeOffset>(first.item3, second.item3))
                            {
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<Vallavan.Workspace.PackagePathSettingResolution>>(first.item4, second.item4))
                                {
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpResult<Vallavan.Workspace.Module, System.Exception>>(first.item5, second.item5);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                case 1:
                {
                    Vallavan.Workspace.WorkspaceDiscovery.PackageModule first = (Vallavan.Workspace.WorkspaceDiscovery.PackageModule)discovery;

                    Vallavan.Workspace.WorkspaceDiscovery.PackageModule second = (Vallavan.Workspace.WorkspaceDiscovery.PackageModule)other;

                    Vallavan.FileSystem.FilePath path = first.item1;
                    if (path.Equals(second.item1))
                    {
                        if (first.item2 == second.item2)
                        {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.DateTimeOffset>(first.item3, second.item3))
                            {
                                // The two optional fields compare None with None as equal, and
                                // Some with Some by their contents.
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<Vallavan.Workspace.NavxManifestSource>>(first.item4, second.item4))
                                {
                                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<Vallavan.Workspace.PackageSignature>>(first.item5, second.item5))
                                    {
                                        if (first.item6.Equals(second.item6))
                                        {
                                            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpResult<Vallavan.Workspace.Module, System.Exception>>(first.item7, second.item7);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                default:
                    // For tags outside 0 and 1 there is nothing to compare, so the method returns
                    // true without casting.
                    return true;
            }
        }

        /// <summary>
        /// A stateless F# function value that takes a four-part tuple and wraps its module in Some.
        /// The path, size and timestamp parts are taken apart but not used.
        /// </summary>
        [Serializable]
        internal sealed class SomeModuleSelector : Microsoft.FSharp.Core.FSharpFunc<Tuple<Vallavan.FileSystem.FilePath, long, DateTimeOffset, Vallavan.Workspace.Module>, Microsoft.FSharp.Core.FSharpOption<Vallavan.Workspace.Module>>
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            internal SomeModuleSelector()
            {
            }

            /// <summary>
            /// The module comes back wrapped in Some whether or not it is null, and none of the
            /// other tuple parts affect the result.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<Vallavan.Workspace.Module> Invoke(Tuple<Vallavan.FileSystem.FilePath, long, DateTimeOffset, Vallavan.Workspace.Module> tupledArg)
            {
                Vallavan.FileSystem.FilePath path = tupledArg.Item1;
                long size = tupledArg.Item2;
                DateTimeOffset modified = tupledArg.Item3;
                Vallavan.Workspace.Module selectedModule = tupledArg.Item4;
                return Microsoft.FSharp.Core.FSharpOption<Vallavan.Workspace.Module>.Some(selectedModule);
            }

            /// <summary>
            /// The class holds no state, so this one shared instance can serve every caller.
            /// </summary>
            internal static readonly SomeModuleSelector Instance = new SomeModuleSelector();
        }
    }
}
