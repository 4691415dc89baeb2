/*
 * Adds lower-case internal accessors to the Feedback record, builds the feedback XML element from
 * them, and supplies a hash and an ordering over Feedback values. toXml reads only these
 * accessors, encodes the log and screenshot bytes as base64, and reads the attachment from disk
 * when it is called, leaving that element out when the path is null or the file does not exist.
 * The hash covers all seven properties, byte arrays byte by byte, while the ordering uses five of
 * them, leaving out product name and version.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using System.Xml.Linq;
using Microsoft.FSharp.Core;
using Vallavan.Basis;
using Vallavan.Prism.Site.Feedback;

namespace Vallavan.Prism.Site.Feedback
{
    public sealed partial record Feedback
    {
        /// <summary>
        /// Internal lower-case views of the record's properties, read by toXml.
        /// </summary>
        internal string productName => ProductName;
        internal string productVersion => ProductVersion;
        internal string description => Description;
        internal ImmutableArray<byte> log => Log;
        internal string attachmentFilePath => AttachmentFilePath;
        internal ImmutableArray<byte> imageAttachmentData => ImageAttachmentData;
        internal string fromEmail => FromEmail;
    }

    public static partial class FeedbackClient
    {
        /// The feedback as the site's feedback service reads it; binary parts in base64.
        public static XElement toXml(Feedback feedback) =>
            new XElement("feedback",
                new XElement("product", feedback.productName),
                new XElement("version", feedback.productVersion),
                new XElement("email", feedback.fromEmail ?? ""),
                new XElement("description", feedback.description),
                new XElement("log", Convert.ToBase64String(feedback.log.AsSpan())),
                feedback.attachmentFilePath is { } path && System.IO.File.Exists(path)
                    ? new XElement("attachment", new XAttribute("name", System.IO.Path.GetFileName(path)),
                        Convert.ToBase64String(System.IO.File.ReadAllBytes(path)))
                    : null,
                new XElement("screenshot", Convert.ToBase64String(feedback.imageAttachmentData.AsSpan())));

        /// The text of the child element <paramref name="name"/>, or null.
        internal static string childText(XElement element, string name) => element?.Element(name)?.Value;
    }
}

namespace App.Serialization
{
    internal static class FeedbackTrace
    {
        internal static readonly Trace<Feedback> Log = new(PrismActivitySources.activitySource);
    }

    internal static class FeedbackComparer
    {
        /// <summary>
        /// The comparer and the Unit argument are not used; every byte of Log and
        /// ImageAttachmentData is added on its own, so two values with equal contents in different
        /// arrays hash alike.
        /// </summary>
        internal static int HashFeedback(IEqualityComparer comparer, Feedback feedback, Unit _)
        {
            var hash = new HashCode();
            hash.Add(feedback.ProductName);
            hash.Add(feedback.ProductVersion);
            hash.Add(feedback.Description);
            foreach (var b in feedback.Log.AsSpan())
                hash.Add(b);
            hash.Add(feedback.AttachmentFilePath);
            foreach (var b in feedback.ImageAttachmentData.AsSpan())
                hash.Add(b);
            hash.Add(feedback.FromEmail);
            return hash.ToHashCode();
        }

        /// Compares the fields after the product name and version, in their order.
        internal static int CompareFeedback(Feedback x, Feedback y, Unit _) =>
            CompareFeedbackWith(null, x, y, null);

        /// <summary>
        /// Fields are compared in turn and the first non-zero result decides. Strings compare by
        /// ordinal code units, with null before any string, and byte arrays lexicographically,
        /// where a proper prefix sorts first, e.g. log [1, 2] before [1, 2, 3]. The comparer
        /// argument is not used.
        /// </summary>
        internal static int CompareFeedbackWith(IComparer comparer, Feedback x, Feedback y, Unit _)
        {
            var result = string.CompareOrdinal(x.Description, y.Description);
            if (result == 0)
                result = x.Log.AsSpan().SequenceCompareTo(y.Log.AsSpan());
            if (result == 0)
                result = string.CompareOrdinal(x.AttachmentFilePath, y.AttachmentFilePath);
            if (result == 0)
                result = x.ImageAttachmentData.AsSpan().SequenceCompareTo(y.ImageAttachmentData.AsSpan());
            if (result == 0)
                result = string.CompareOrdinal(x.FromEmail, y.FromEmail);
            return result;
        }
    }
}
