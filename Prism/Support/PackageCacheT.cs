/*
 * Orders, hashes and compares two cache types: `PackageCommit` records and the five-case
 * `PackageCacheProcessingStatus` union. Each comparison walks the fields in a fixed order and
 * returns the first nonzero result. The "by version" orderings check version, package length and
 * both timestamps first, then fall back to the plain ordering. The hash functions fold every field
 * into one int, and the equality functions come in pairs: one takes a caller-supplied
 * `IEqualityComparer`, the other uses the F# ER equality intrinsics. The class also holds three
 * shared statics: a format version, a tracer and a counter.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.FileSystem;
using Vallavan.Workspace;

namespace Support {
  /// <summary>
  /// All state here is static, so the three fields below are shared by every caller in the process.
  /// </summary>
  internal static class GenericOperators {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Version FormatVersion = new Version(2, 1, 0, 0);

    /// <summary>
    /// Created once, during static initialization, under the trace name "PackageCache".
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ATrace Tracer = Tracers.atrace("PackageCache");

    /// <summary>
    /// Mutable and starting at zero; no method in this class reads or writes it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Counter;

    /// <summary>
    /// Lexicographic order over five keys: signature, `commitFileName`, `entryCount`, `moduleId`,
    /// then `moduleVersion`. The first key that differs decides the result, so 0 comes back only
    /// when all five match. `unitVar` carries no data; callers here pass null.
    /// </summary>
    internal static int CompareCommits(PackageCommit _this, PackageCommit obj, Unit unitVar) {
      int signatureResult;
      IComparer comparer = LanguagePrimitives.GenericComparer;
      PackageSignature thisSignature = _this.signature;
      PackageSignature otherSignature = obj.signature;
      // The signature orders itself through its own `CompareTo`, given the F# generic comparer.
      signatureResult = thisSignature.CompareTo((object) otherSignature, comparer);
      if (signatureResult < 0)
        return signatureResult;
      if (signatureResult > 0)
        return signatureResult;
      // Ordinal comparison goes by character code and ignores culture, so "B" sorts before "a"; a
      // null name sorts before any non-null name.
      int nameResult = string.CompareOrdinal(_this.commitFileName, obj.commitFileName);
      if (nameResult < 0)
        return nameResult;
      if (nameResult > 0)
        return nameResult;
      int numberResult;
      {
        int thisNumber = _this.entryCount;
        int otherNumber = obj.entryCount;
        // Yields -1, 0 or 1 without subtracting, so extreme counts cannot overflow: `int.MinValue`
        // against 1 gives 0 - 1 = -1, whereas `int.MinValue - 1` would wrap to a positive number.
        numberResult = (thisNumber > otherNumber ? 1 : 0) - (thisNumber < otherNumber ? 1 : 0);
      }
      if (numberResult < 0)
        return numberResult;
      if (numberResult > 0)
        return numberResult;
      // Guids have no C# operators, so they go through F# generic comparison with the generic
      // comparer.
      int idResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Guid>(LanguagePrimitives.GenericComparer, _this.moduleId, obj.moduleId);
      if (idResult < 0)
        return idResult;
      if (idResult > 0)
        return idResult;
      // The last key's result is returned unchanged, negative, zero or positive, rather than
      // normalized.
      return string.CompareOrdinal(_this.moduleVersion, obj.moduleVersion);
    }

    /// <summary>
    /// Orders primarily by `prismVersion`, then `packageLength`, `commitTime` and
    /// `packageLastWrite`, and only then by the five keys of `CompareCommits`. For example, two
    /// commits of equal version where one package is 100 bytes and the other 200 bytes sort by
    /// length, whatever their signatures.
    /// </summary>
    internal static int CompareCommitsByVersion(PackageCommit _this, PackageCommit obj, Unit unitVar) {
      int versionResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Version>(LanguagePrimitives.GenericComparer, _this.prismVersion, obj.prismVersion);
      if (versionResult < 0)
        return versionResult;
      if (versionResult > 0)
        return versionResult;
      int sequenceResult;
      long thisSequence = _this.packageLength;
      long otherSequence = obj.packageLength;
      // Same overflow-free three-way test on longs: `long.MaxValue` against -1 gives 1 - 0 = 1,
      // where subtraction would wrap negative.
      sequenceResult = (thisSequence > otherSequence ? 1 : 0) - (thisSequence < otherSequence ? 1 : 0);
      if (sequenceResult < 0)
        return sequenceResult;
      if (sequenceResult > 0)
        return sequenceResult;
      int firstTimeResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTimeOffset>(LanguagePrimitives.GenericComparer, _this.commitTime, obj.commitTime);
      if (firstTimeResult < 0)
        return firstTimeResult;
      if (firstTimeResult > 0)
        return firstTimeResult;
      int secondTimeResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTimeOffset>(LanguagePrimitives.GenericComparer, _this.packageLastWrite, obj.packageLastWrite);
      if (secondTimeResult < 0)
        return secondTimeResult;
      if (secondTimeResult > 0)
        return secondTimeResult;
      // Ties on all four version keys defer to the base ordering, so this ordering is at least as
      // fine as `CompareCommits`.
      return CompareCommits(_this, obj, null);
    }

    /// <summary>
    /// Same key order as `CompareCommits`, but the supplied comparer is used for the signature and
    /// the Guid. The file name and module version stay ordinal, and the count stays numeric,
    /// whatever comparer is given.
    /// </summary>
    internal static int CompareCommitsUsing(IComparer comp, PackageCommit _this, PackageCommit objTemp, Unit unitVar) {
      int signatureResult;
      PackageSignature thisSignature = _this.signature;
      PackageSignature otherSignature = objTemp.signature;
      signatureResult = thisSignature.CompareTo((object) otherSignature, comp);
      if (signatureResult < 0)
        return signatureResult;
      if (signatureResult > 0)
        return signatureResult;
      int nameResult = string.CompareOrdinal(_this.commitFileName, objTemp.commitFileName);
      if (nameResult < 0)
        return nameResult;
      if (nameResult > 0)
        return nameResult;
      int numberResult;
      {
        int thisNumber = _this.entryCount;
        int otherNumber = objTemp.entryCount;
        numberResult = (thisNumber > otherNumber ? 1 : 0) - (thisNumber < otherNumber ? 1 : 0);
      }
      if (numberResult < 0)
        return numberResult;
      if (numberResult > 0)
        return numberResult;
      int idResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Guid>(comp, _this.moduleId, objTemp.moduleId);
      if (idResult < 0)
        return idResult;
      if (idResult > 0)
        return idResult;
      return string.CompareOrdinal(_this.moduleVersion, objTemp.moduleVersion);
    }

    /// <summary>
    /// Mirrors `CompareCommitsByVersion` with the supplied comparer used for version and
    /// timestamps. A full tie falls through to `CompareCommitsUsing` with that same comparer, so
    /// one comparer governs the whole chain.
    /// </summary>
    internal static int CompareCommitsByVersionUsing(IComparer comp, PackageCommit _this, PackageCommit objTemp, Unit unitVar) {
      int versionResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Version>(comp, _this.prismVersion, objTemp.prismVersion);
      if (versionResult < 0)
        return versionResult;
      if (versionResult > 0)
        return versionResult;
      int sequenceResult;
      {
        long thisSequence = _this.packageLength;
        long otherSequence = objTemp.packageLength;
        sequenceResult = (thisSequence > otherSequence ? 1 : 0) - (thisSequence < otherSequence ? 1 : 0);
      }
      if (sequenceResult < 0)
        return sequenceResult;
      if (sequenceResult > 0)
        return sequenceResult;
      int firstTimeResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTimeOffset>(comp, _this.commitTime, objTemp.commitTime);
      if (firstTimeResult < 0)
        return firstTimeResult;
      if (firstTimeResult > 0)
        return firstTimeResult;
      int secondTimeResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTimeOffset>(comp, _this.packageLastWrite, objTemp.packageLastWrite);
      if (secondTimeResult < 0)
        return secondTimeResult;
      if (secondTimeResult > 0)
        return secondTimeResult;
      return CompareCommitsUsing(comp, _this, objTemp, null);
    }

    /// <summary>
    /// Folds nine fields into one int, each step computing the constant plus field hash plus `(hash
    /// &lt;&lt; 6)` plus `(hash &gt;&gt; 2)`. All nine fields that the equality methods test take
    /// part, though in a different order. Integer overflow wraps silently, as this is unchecked
    /// arithmetic.
    /// </summary>
    internal static int GetCommitHashCode(IEqualityComparer comp, PackageCommit _this, Unit unitVar) {
      int hash = 0;
      // The same constant is added at every folding step below, whether held in a named local or
      // written inline.
      int seed = -1640531527;
      string text = _this.moduleVersion;
      int textHash;
      // A null module version contributes 0 instead of throwing.
      if (text == null)
        textHash = 0;
      else
        textHash = text.GetHashCode();
      // Trace for the first step with hash 0 and a text hash of 5: both shifts give 0, so hash
      // becomes -1640531527 + 5 = -1640531522.
      hash = seed + (textHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Guid>(comp, _this.moduleId) + ((hash << 6) + (hash >> 2)));
      // The count is used directly as its own hash.
      hash = -1640531527 + (_this.entryCount + ((hash << 6) + (hash >> 2)));
      int nameSeed = -1640531527;
      text = _this.commitFileName;
      int nameHash;
      if (text == null)
        nameHash = 0;
      else
        nameHash = text.GetHashCode();
      hash = nameSeed + (nameHash + ((hash << 6) + (hash >> 2)));
      int signatureSeed = -1640531527;
      PackageSignature signature = _this.signature;
      // The signature is hashed through the comparer, while the equality methods compare only its
      // `item` string.
      hash = signatureSeed + (signature.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTimeOffset>(comp, _this.packageLastWrite) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTimeOffset>(comp, _this.commitTime) + ((hash << 6) + (hash >> 2)));
      int sequenceSeed = -1640531527;
      long sequence = _this.packageLength;
      // Splits the 64-bit length into halves and XORs them: 0x1_0000_0005 gives low 5 and high 1,
      // so 5 ^ 1 = 4.
      int sequenceHash = (int) sequence ^ (int) (sequence >> 32);
      hash = sequenceSeed + (sequenceHash + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Version>(comp, _this.prismVersion) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    /// <summary>
    /// Tests the cheap scalar fields first: version, length and both timestamps. Only when all four
    /// match does it read the signature and the remaining fields. Any mismatch short-circuits to
    /// false.
    /// </summary>
    internal static bool CommitsEqualUsing(PackageCommit _this, PackageCommit obj, IEqualityComparer comp, Unit unitVar) {
      if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Version>(comp, _this.prismVersion, obj.prismVersion) && _this.packageLength == obj.packageLength && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTimeOffset>(comp, _this.commitTime, obj.commitTime) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTimeOffset>(comp, _this.packageLastWrite, obj.packageLastWrite)) {
        PackageSignature thisSignature = _this.signature;
        // Signatures are judged equal when their `item` strings match, not through the signature's
        // own equality.
        string item = thisSignature.item;
        PackageSignature otherSignature = obj.signature;
        // `string.Equals` here is ordinal and case-sensitive regardless of `comp`, and two nulls
        // count as equal.
        if (string.Equals(item, otherSignature.item) && string.Equals(_this.commitFileName, obj.commitFileName) && _this.entryCount == obj.entryCount && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Guid>(comp, _this.moduleId, obj.moduleId))
          return string.Equals(_this.moduleVersion, obj.moduleVersion);
        return false;
      }
      return false;
    }

    /// <summary>
    /// Same field checks as `CommitsEqualUsing` but with ER equality intrinsics and no comparer. A
    /// null `obj` returns false before any field is read.
    /// </summary>
    internal static bool CommitsEqual(PackageCommit _this, PackageCommit obj, Unit unitVar) {
      if (obj != null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Version>(_this.prismVersion, obj.prismVersion) && _this.packageLength == obj.packageLength && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<DateTimeOffset>(_this.commitTime, obj.commitTime) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<DateTimeOffset>(_this.packageLastWrite, obj.packageLastWrite)) {
        PackageSignature thisSignature = _this.signature;
        string item = thisSignature.item;
        PackageSignature otherSignature = obj.signature;
        if (string.Equals(item, otherSignature.item) && string.Equals(_this.commitFileName, obj.commitFileName) && _this.entryCount == obj.entryCount && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Guid>(_this.moduleId, obj.moduleId))
          return string.Equals(_this.moduleVersion, obj.moduleVersion);
        return false;
      }
      return false;
    }

    /// <summary>
    /// Seeds the hash with the case tag, so equal payloads in different cases usually hash apart.
    /// For case 2 with item 7: hash starts at 2, and -1640531527 + 7 + (2 &lt;&lt; 6 = 128) + (2
    /// &gt;&gt; 2 = 0) gives -1640531392.
    /// </summary>
    internal static int GetStatusHashCode(IEqualityComparer comp, PackageCacheProcessingStatus _this, Unit unitVar) {
      int hash = 0;
      switch (_this.Tag) {
        case 0:
          // The tag picks the subclass, so the cast matches the runtime type.
          PackageCacheProcessingStatus.PackageProcessing packageProcessing = (PackageCacheProcessingStatus.PackageProcessing) _this;
          hash = 0;
          hash = -1640531527 + (packageProcessing.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          return hash;
        case 1:
          PackageCacheProcessingStatus.PackageTransactionCommit packageTransactionCommit = (PackageCacheProcessingStatus.PackageTransactionCommit) _this;
          hash = 1;
          int resultSeed = -1640531527;
          FSharpResult<PackageCommit, Exception> result = packageTransactionCommit.item;
          hash = resultSeed + (result.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          return hash;
        case 2:
          PackageCacheProcessingStatus.ExtractingPackageFiles extractingPackageFiles = (PackageCacheProcessingStatus.ExtractingPackageFiles) _this;
          hash = 2;
          // The case-2 payload is an int folded in as its own hash.
          hash = -1640531527 + (extractingPackageFiles.item + ((hash << 6) + (hash >> 2)));
          return hash;
        case 3:
          PackageCacheProcessingStatus.ExtractingPackageFile extractingPackageFile = (PackageCacheProcessingStatus.ExtractingPackageFile) _this;
          hash = 3;
          int progressSeed = -1640531527;
          ProgressIndex progressIndex = extractingPackageFile.item2;
          // Progress is folded before the path here, while the equality methods test the path
          // first; the order matters only for the hash value.
          hash = progressSeed + (progressIndex.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          int pathSeed = -1640531527;
          FilePath filePath = extractingPackageFile.item1;
          hash = pathSeed + ((filePath).GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          return hash;
        case 4:
          PackageCacheProcessingStatus.PartitioningSymbolFile partitioningSymbolFile = (PackageCacheProcessingStatus.PartitioningSymbolFile) _this;
          hash = 4;
          int symbolProgressSeed = -1640531527;
          progressIndex = partitioningSymbolFile.item2;
          hash = symbolProgressSeed + (progressIndex.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          int symbolPathSeed = -1640531527;
          // Case 4 keeps its path in `_objectPath` instead of `item1`, but is folded the same way
          // as case 3.
          filePath = partitioningSymbolFile._objectPath;
          hash = symbolPathSeed + ((filePath).GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          return hash;
        default:
          break;
      }
      // Tags outside 0 to 4 skip all folding and hash to the tag number itself.
      return _this._tag;
    }

    /// <summary>
    /// Dispatches only on `_this`'s tag and casts `obj` to the same case, so callers must ensure
    /// both values share a case.
    /// </summary>
    internal static bool StatusEqualsUsing(PackageCacheProcessingStatus _this, PackageCacheProcessingStatus obj, IEqualityComparer comp, Unit unitVar) {
      switch (_this.Tag) {
        case 0:
          PackageCacheProcessingStatus.PackageProcessing packageProcessing = (PackageCacheProcessingStatus.PackageProcessing) _this;
          PackageCacheProcessingStatus.PackageProcessing packageProcessing1 = (PackageCacheProcessingStatus.PackageProcessing) obj;
          PackageProcessingStatus packageProcessingStatus = packageProcessing.item;
          PackageProcessingStatus packageProcessingStatus1 = packageProcessing1.item;
          // The nested processing status compares itself with the same comparer.
          return ((packageProcessingStatus).Equals(packageProcessingStatus1, comp));
        case 1:
          PackageCacheProcessingStatus.PackageTransactionCommit packageTransactionCommit = (PackageCacheProcessingStatus.PackageTransactionCommit) _this;
          PackageCacheProcessingStatus.PackageTransactionCommit packageTransactionCommit1 = (PackageCacheProcessingStatus.PackageTransactionCommit) obj;
          FSharpResult<PackageCommit, Exception> r1 = packageTransactionCommit.item;
          FSharpResult<PackageCommit, Exception> r2 = packageTransactionCommit1.item;
          // The commit result, `Ok` or `Error`, compares structurally through the comparer.
          return ((r1).Equals((object) r2, comp));
        case 2:
          PackageCacheProcessingStatus.ExtractingPackageFiles extractingPackageFiles = (PackageCacheProcessingStatus.ExtractingPackageFiles) _this;
          PackageCacheProcessingStatus.ExtractingPackageFiles extractingPackageFiles1 = (PackageCacheProcessingStatus.ExtractingPackageFiles) obj;
          return extractingPackageFiles.item == extractingPackageFiles1.item;
        case 3:
          PackageCacheProcessingStatus.ExtractingPackageFile extractingPackageFile = (PackageCacheProcessingStatus.ExtractingPackageFile) _this;
          PackageCacheProcessingStatus.ExtractingPackageFile extractingPackageFile1 = (PackageCacheProcessingStatus.ExtractingPackageFile) obj;
          FilePath filePath = extractingPackageFile.item1;
          FilePath filePath1 = extractingPackageFile1.item1;
          // The path must match before the progress index is examined.
          if ((filePath).Equals((object) filePath1, comp)) {
            ProgressIndex progressIndex = extractingPackageFile.item2;
            ProgressIndex progressIndex1 = extractingPackageFile1.item2;
            return ((progressIndex).Equals((object) progressIndex1, comp));
          }
          return false;
        case 4:
          PackageCacheProcessingStatus.PartitioningSymbolFile partitioningSymbolFile = (PackageCacheProcessingStatus.PartitioningSymbolFile) _this;
          PackageCacheProcessingStatus.PartitioningSymbolFile partitioningSymbolFile1 = (PackageCacheProcessingStatus.PartitioningSymbolFile) obj;
          filePath = partitioningSymbolFile._objectPath;
          filePath1 = partitioningSymbolFile1._objectPath;
          if ((filePath).Equals((object) filePath1, comp)) {
            ProgressIndex progressIndex = partitioningSymbolFile.item2;
            ProgressIndex progressIndex1 = partitioningSymbolFile1.item2;
            return ((progressIndex).Equals((object) progressIndex1, comp));
          }
          return false;
        default:
          // Tags beyond 4 carry no fields to compare, so a matching case is enough for equality.
          return true;
      }
    }

    /// <summary>
    /// Unlike `StatusEqualsUsing`, checks that the tags match before casting, so values of
    /// different cases are compared safely.
    /// </summary>
    internal static bool StatusEquals(PackageCacheProcessingStatus _this, PackageCacheProcessingStatus obj, Unit unitVar) {
      int tag = _this._tag;
      int tag1 = obj._tag;
      if (tag == tag1)
        switch (_this.Tag) {
          case 0:
            PackageCacheProcessingStatus.PackageProcessing packageProcessing = (PackageCacheProcessingStatus.PackageProcessing) _this;
            PackageCacheProcessingStatus.PackageProcessing packageProcessing1 = (PackageCacheProcessingStatus.PackageProcessing) obj;
            return packageProcessing.item.Equals(packageProcessing1.item);
          case 1:
            PackageCacheProcessingStatus.PackageTransactionCommit packageTransactionCommit = (PackageCacheProcessingStatus.PackageTransactionCommit) _this;
            PackageCacheProcessingStatus.PackageTransactionCommit packageTransactionCommit1 = (PackageCacheProcessingStatus.PackageTransactionCommit) obj;
            // The result is compared with F# ER structural equality, which reaches into the
            // contained commit or exception.
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpResult<PackageCommit, Exception>>(packageTransactionCommit.item, packageTransactionCommit1.item);
          case 2:
            PackageCacheProcessingStatus.ExtractingPackageFiles extractingPackageFiles = (PackageCacheProcessingStatus.ExtractingPackageFiles) _this;
            PackageCacheProcessingStatus.ExtractingPackageFiles extractingPackageFiles1 = (PackageCacheProcessingStatus.ExtractingPackageFiles) obj;
            return extractingPackageFiles.item == extractingPackageFiles1.item;
          case 3:
            PackageCacheProcessingStatus.ExtractingPackageFile extractingPackageFile = (PackageCacheProcessingStatus.ExtractingPackageFile) _this;
            PackageCacheProcessingStatus.ExtractingPackageFile extractingPackageFile1 = (PackageCacheProcessingStatus.ExtractingPackageFile) obj;
            FilePath filePath = extractingPackageFile.item1;
            // The path must match before the progress index is examined.
            if ((filePath).Equals(extractingPackageFile1.item1)) {
              ProgressIndex progressIndex = extractingPackageFile.item2;
              return ((progressIndex).Equals(extractingPackageFile1.item2));
            }
            return false;
          case 4:
            PackageCacheProcessingStatus.PartitioningSymbolFile partitioningSymbolFile = (PackageCacheProcessingStatus.PartitioningSymbolFile) _this;
            PackageCacheProcessingStatus.PartitioningSymbolFile partitioningSymbolFile1 = (PackageCacheProcessingStatus.PartitioningSymbolFile) obj;
            filePath = partitioningSymbolFile._objectPath;
            if ((filePath).Equals(partitioningSymbolFile1._objectPath)) {
              ProgressIndex progressIndex = partitioningSymbolFile.item2;
              return ((progressIndex).Equals(partitioningSymbolFile1.item2));
            }
            return false;
          default:
            return true;
        }
      // Reached only when the tags differ; values of different cases are never equal.
      return false;
    }
  }
}
