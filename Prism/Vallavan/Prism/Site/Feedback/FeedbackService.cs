/*
 * Defines a size-limit exception whose instances all count as equal, and a serializable feedback
 * record with structural equality, hashing and ordering. Equality checks the string fields
 * ordinally and the two byte arrays through F# generic equality. Hashing and the last stage of
 * ordering are handed to FeedbackComparer. Ordering sorts by ProductName and then ProductVersion,
 * both compared ordinally, before the helper looks at the remaining fields.
 */
namespace Vallavan.Prism.Site.Feedback;

using System.Collections;
using System.Collections.Immutable;
using System.Runtime.Serialization;
using App.Serialization;
using Microsoft.FSharp.Core;

[Serializable]
public class FeedbackSizeExceededException : Exception, IStructuralEquatable
{
	/// <summary>
	/// The message is always the type's name, so every instance reads the same.
	/// </summary>
	public override string Message => nameof(FeedbackSizeExceededException);

	public FeedbackSizeExceededException() {}
	/// <summary>
	/// Serialization constructor that lets the base Exception restore its state from
	/// SerializationInfo.
	/// </summary>
	protected FeedbackSizeExceededException(SerializationInfo info, StreamingContext context) : base(info, context) {}

	/// <summary>
	/// Any two instances are equal whatever their stack trace or inner exception, which is why both
	/// hash methods return the constant 0.
	/// </summary>
	public override bool Equals(object? obj) => obj is FeedbackSizeExceededException;

	public bool Equals(object? other, IEqualityComparer comparer) => other is FeedbackSizeExceededException;

	public override int GetHashCode() => 0;

	public int GetHashCode(IEqualityComparer comparer) => 0;
}

[Serializable]
public sealed partial record Feedback(
	string ProductName,
	string ProductVersion,
	string Description,
	ImmutableArray<byte> Log,
	string? AttachmentFilePath,
	ImmutableArray<byte> ImageAttachmentData,
	string FromEmail) : IComparable<Feedback>, IComparable, IStructuralComparable, IStructuralEquatable
{
	/// <summary>
	/// Strings compare ordinally and case-sensitively, and a null string equals only null. Log and
	/// ImageAttachmentData are compared through F# generic equality rather than ImmutableArray's
	/// own equality.
	/// </summary>
	public bool Equals(Feedback? other) =>
		other is not null
		&& string.Equals(ProductName, other.ProductName)
		&& string.Equals(ProductVersion, other.ProductVersion)
		&& string.Equals(Description, other.Description)
		&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Log, other.Log)
		&& string.Equals(AttachmentFilePath, other.AttachmentFilePath)
		&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ImageAttachmentData, other.ImageAttachmentData)
		&& string.Equals(FromEmail, other.FromEmail);

	/// <summary>
	/// Checks fields in the same order as Equals(Feedback), but passes the caller's comparer into
	/// the byte-array checks; the string fields stay ordinal whatever comparer is given.
	/// </summary>
	public bool Equals(object? other, IEqualityComparer comparer) =>
		other is Feedback feedback
		&& string.Equals(ProductName, feedback.ProductName)
		&& string.Equals(ProductVersion, feedback.ProductVersion)
		&& string.Equals(Description, feedback.Description)
		&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comparer, Log, feedback.Log)
		&& string.Equals(AttachmentFilePath, feedback.AttachmentFilePath)
		&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comparer, ImageAttachmentData, feedback.ImageAttachmentData)
		&& string.Equals(FromEmail, feedback.FromEmail);

	/// <summary>
	/// Uses F#'s generic equality comparer, so the default hash follows the same path as the
	/// structural hash.
	/// </summary>
	public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

	public int GetHashCode(IEqualityComparer comparer) => FeedbackComparer.HashFeedback(comparer, this, null);

	/// <summary>
	/// Any instance sorts after null. For example, ProductName "A" against "B" returns a negative
	/// value without ever looking at ProductVersion.
	/// </summary>
	public int CompareTo(Feedback? other)
	{
		if (other is null)
			return 1;
		var result = string.CompareOrdinal(ProductName, other.ProductName);
		if (result != 0)
			return result;
		result = string.CompareOrdinal(ProductVersion, other.ProductVersion);
		if (result != 0)
			return result;
		return FeedbackComparer.CompareFeedback(this, other, null);
	}

	public int CompareTo(object? obj) => CompareTo((Feedback?)obj);

	/// <summary>
	/// The cast throws InvalidCastException for a non-null argument of another type. The comparer
	/// reaches only the final helper call, not the name and version checks.
	/// </summary>
	public int CompareTo(object? other, IComparer comparer)
	{
		var feedback = (Feedback?)other;
		if (feedback is null)
			return 1;
		var result = string.CompareOrdinal(ProductName, feedback.ProductName);
		if (result != 0)
			return result;
		result = string.CompareOrdinal(ProductVersion, feedback.ProductVersion);
		if (result != 0)
			return result;
		return FeedbackComparer.CompareFeedbackWith(comparer, this, feedback, null);
	}
}
