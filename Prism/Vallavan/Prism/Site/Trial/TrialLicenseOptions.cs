/*
 * Serializable record of the details sent with a trial license request, with structural equality
 * and ordering. Ordering compares Name and then Email ordinally, and hands the remaining fields to
 * TrialLicenseOptionsComparer, which also supplies the hash.
 */
namespace Vallavan.Prism.Site.Trial;

using System.Collections;
using App.Serialization;

[Serializable]
public sealed partial record TrialLicenseOptions(
	string Name,
	string Email,
	string Company,
	string Phone,
	string HowDidYouLearn,
	string Version,
	string MachineCode) : IComparable<TrialLicenseOptions>, IComparable, IStructuralComparable, IStructuralEquatable
{
	/// <summary>
	/// Falls back to the record's own Equals(TrialLicenseOptions), so the comparer argument plays
	/// no part in the result.
	/// </summary>
	public bool Equals(object? other, IEqualityComparer comparer) =>
		other is TrialLicenseOptions options && Equals(options);

	public override int GetHashCode() => TrialLicenseOptionsComparer.GetLicenseOptionsHashCode(this, null);

	public int GetHashCode(IEqualityComparer comparer) => TrialLicenseOptionsComparer.GetLicenseOptionsHashCode(this, null);

	/// <summary>
	/// Any instance sorts after null. For example, two records that share the Name "Ann" fall
	/// through to Email, and only records with equal Name and Email reach the helper.
	/// </summary>
	public int CompareTo(TrialLicenseOptions? other)
	{
		if (other is null)
			return 1;
		var result = string.CompareOrdinal(Name, other.Name);
		if (result != 0)
			return result;
		result = string.CompareOrdinal(Email, other.Email);
		if (result != 0)
			return result;
		return TrialLicenseOptionsComparer.CompareLicenseOptions(this, other, null);
	}

	public int CompareTo(object? obj) => CompareTo((TrialLicenseOptions?)obj);

	/// <summary>
	/// The cast throws InvalidCastException for a non-null argument of another type. This path ends
	/// in the Ordinal variant of the helper, and the comparer argument is not passed on.
	/// </summary>
	public int CompareTo(object? other, IComparer comparer)
	{
		var options = (TrialLicenseOptions?)other;
		if (options is null)
			return 1;
		var result = string.CompareOrdinal(Name, options.Name);
		if (result != 0)
			return result;
		result = string.CompareOrdinal(Email, options.Email);
		if (result != 0)
			return result;
		return TrialLicenseOptionsComparer.CompareLicenseOptionsOrdinal(this, options, null);
	}
}
