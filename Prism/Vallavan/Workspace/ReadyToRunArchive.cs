/*
 * Three immutable value holders for ready-to-run packages. ReadyToRunArchiveEntry pairs a manifest
 * with its zip entry, and ReadyToRunArchiveContext keeps a parent archive, an embedded stream and
 * a manifest together so they stay reachable while in use. PackageCommitVersion is a closed
 * two-case union, either an exact Version or the AtOrBefore_2_1 marker. Its parsing, equality,
 * hashing and ordering all go through one mapping that turns the marker into
 * PrismCommitVersions.AtOrBefore_2_1.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Vallavan.Workspace
{
    /// <summary>
    /// Contains the manifest from a ready-to-runtime package along with the archive entry
    /// which represents the assembly within the overall archive package.
    /// </summary>
    public sealed class ReadyToRunArchiveEntry : IEquatable<ReadyToRunArchiveEntry>
    {
        internal readonly ReadyToRunManifest manifest;
        internal readonly ZipArchiveEntry archiveEntry;

        public ReadyToRunArchiveEntry(ReadyToRunManifest manifest, ZipArchiveEntry archiveEntry)
        {
            this.manifest = manifest;
            this.archiveEntry = archiveEntry;
        }

        public ReadyToRunManifest Manifest => manifest;

        public ZipArchiveEntry ArchiveEntry => archiveEntry;

        public override string ToString() =>
            $"{{ Manifest = {manifest}\n  ArchiveEntry = {archiveEntry} }}";

        /// <summary>
        /// Manifests compare by their own Equals. Entries compare with object.Equals, so two
        /// wrappers are equal only when both fields match.
        /// </summary>
        public bool Equals(ReadyToRunArchiveEntry other)
        {
            if (other is null)
                return false;
            return manifest.Equals(other.manifest) && object.Equals(archiveEntry, other.archiveEntry);
        }

        public override bool Equals(object obj) =>
            obj is ReadyToRunArchiveEntry other && Equals(other);

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal entries land in the same hash
        /// bucket.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(archiveEntry, manifest);
    }

    /// <summary>
    /// A "live" archive context - keeps the archive and the "embedded" archive from being
    /// disposed and closed.
    /// </summary>
    public sealed class ReadyToRunArchiveContext : IEquatable<ReadyToRunArchiveContext>
    {
        internal readonly ZipArchive parentArchive;
        internal readonly Stream embeddedStream;
        internal readonly ReadyToRunManifest manifest;

        public ReadyToRunArchiveContext(ZipArchive parentArchive, Stream embeddedArchiveStream, ReadyToRunManifest readyToRunManifest)
        {
            this.parentArchive = parentArchive;
            embeddedStream = embeddedArchiveStream;
            manifest = readyToRunManifest;
        }

        public ZipArchive ParentArchive => parentArchive;

        public Stream EmbeddedArchiveStream => embeddedStream;

        public ReadyToRunManifest ReadyToRunManifest => manifest;

        public override string ToString() =>
            $"{{ ParentArchive = {parentArchive}\n  EmbeddedArchiveStream = {embeddedStream}\n  ReadyToRunManifest = {manifest} }}";

        /// <summary>
        /// All three fields must match. The archive and stream are compared with object.Equals, and
        /// the manifest with its own Equals.
        /// </summary>
        public bool Equals(ReadyToRunArchiveContext other)
        {
            if (other is null)
                return false;
            return object.Equals(parentArchive, other.parentArchive)
                && object.Equals(embeddedStream, other.embeddedStream)
                && manifest.Equals(other.manifest);
        }

        public override bool Equals(object obj) =>
            obj is ReadyToRunArchiveContext other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(manifest, embeddedStream, parentArchive);
    }

    /// <summary>
    /// Equality, hashing and ordering use only the mapped Version. An At holding the same Version
    /// as the marker's constant is therefore equal to AtOrBefore_2_1 and sorts beside it.
    /// </summary>
    public abstract class PackageCommitVersion : IComparable<PackageCommitVersion>, IComparable, IEquatable<PackageCommitVersion>
    {
        /// <summary>
        /// One shared instance serves as the marker, so every AtOrBefore_2_1 caller gets the same
        /// object.
        /// </summary>
        private static readonly PackageCommitVersion atOrBefore_2_1 = new AtOrBeforeCase();

        /// <summary>
        /// The internal constructor keeps the union closed, so no subclass outside this assembly
        /// can be created.
        /// </summary>
        internal PackageCommitVersion()
        {
        }

        /// <summary>Any build at or before .NET 2.1.</summary>
        public static PackageCommitVersion AtOrBefore_2_1 => atOrBefore_2_1;

        public bool IsAtOrBefore_2_1 => this is AtOrBeforeCase;

        /// <summary>Any build at an exact runtime version.</summary>
        public static PackageCommitVersion NewAt(Version item) => new At(item);

        public bool IsAt => this is At;

        /// <summary>
        /// Returns 1 for an At and 0 for the marker case.
        /// </summary>
        public int Tag => this is At ? 1 : 0;

        public Version ApproximateVersion => VersionOf(this);

        /// <summary>
        /// Any text that Version.TryParse accepts becomes At. For example, "6.0.1" gives At 6.0.1,
        /// while null or "latest" falls back to AtOrBefore_2_1 rather than throwing.
        /// </summary>
        public static PackageCommitVersion Parse(string version)
        {
            if (Version.TryParse(version, out var v))
                return NewAt(v);
            return AtOrBefore_2_1;
        }

        /// <summary>
        /// Any value that is not an At, including null, maps to the marker constant. Through the
        /// interface methods, a null argument therefore compares as AtOrBefore_2_1.
        /// </summary>
        private static Version VersionOf(PackageCommitVersion value) =>
            value is At at ? at.Item : PrismCommitVersions.AtOrBefore_2_1;

        public override string ToString() =>
            this is At at ? $"At {at.Item}" : "AtOrBefore_2_1";

        /// <summary>
        /// Hashes the mapped Version, which keeps hashing consistent with equality.
        /// </summary>
        public override int GetHashCode() => VersionOf(this).GetHashCode();

        public override bool Equals(object other) =>
            other is PackageCommitVersion version && ((IEquatable<PackageCommitVersion>)this).Equals(version);

        bool IEquatable<PackageCommitVersion>.Equals(PackageCommitVersion other) =>
            object.Equals(VersionOf(this), VersionOf(other));

        /// <summary>
        /// Returns -1 for null or for any object of a different type, which places such values
        /// before this one.
        /// </summary>
        int IComparable.CompareTo(object other)
        {
            if (other is PackageCommitVersion version)
                return ((IComparable<PackageCommitVersion>)this).CompareTo(version);
            return -1;
        }

        int IComparable<PackageCommitVersion>.CompareTo(PackageCommitVersion other)
        {
            // Ordering follows Version.CompareTo on the mapped values. An At that is above the
            // marker's constant sorts after AtOrBefore_2_1.
            var a = VersionOf(this);
            var b = VersionOf(other);
            return a.CompareTo(b);
        }

        private sealed class AtOrBeforeCase : PackageCommitVersion
        {
        }

        /// <summary>
        /// An At can only be obtained through NewAt or Parse, because its constructor is internal.
        /// </summary>
        public class At : PackageCommitVersion
        {
            internal readonly Version item;

            internal At(Version item)
            {
                this.item = item;
            }

            public Version Item => item;
        }
    }
}
