namespace Vallavan.Prism.BcService;

using System;
using System.Collections;

// The credentials a Business Central service is signed in with (F# records, compared structurally).
public static class BcCredentialManager
{
	/// A user name and password, sent as HTTP Basic authentication.
	[Serializable]
	public sealed record BasicCredentials(string UserName, string Password) : IComparable, IStructuralEquatable, IStructuralComparable
	{
		/// <summary>
		/// Uses no comparer; the one passed to the other overload is ignored too.
		/// </summary>
		public int CompareTo(object obj) => CompareTo(obj, null);

		public int CompareTo(object obj, IComparer comp)
		{
			// Anything that is not this record, null included, makes this one compare greater (1).
			if (obj is not BasicCredentials other)
			{
				return 1;
			}
			// Compares ordinally, user name first and then password. For example, ("a", "z") sorts
			// before ("b", "a").
			var num = string.CompareOrdinal(UserName, other.UserName);
			return num != 0 ? num : string.CompareOrdinal(Password, other.Password);
		}

		/// <summary>
		/// The comparer is ignored; this is the record's own equality.
		/// </summary>
		public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as BasicCredentials);

		public int GetHashCode(IEqualityComparer comp) => GetHashCode();

		// The password is not shown.
		public override string ToString() => "{ UserName = \"" + UserName + "\" }";
	}

	/// An Entra ID account of a tenant and the access token signed in for it, sent as a bearer token.
	[Serializable]
	public sealed record EntraIdCredentials(string AccountId, string TenantId, string UserName, string AccessToken) : IComparable, IStructuralEquatable, IStructuralComparable
	{
		public int CompareTo(object obj) => CompareTo(obj, null);

		public int CompareTo(object obj, IComparer comp)
		{
			// Anything that is not this record, null included, makes this one compare greater (1).
			if (obj is not EntraIdCredentials other)
			{
				return 1;
			}
			// Compares ordinally, field by field: account, tenant, user name, then access token.
			var num = string.CompareOrdinal(AccountId, other.AccountId);
			num = num != 0 ? num : string.CompareOrdinal(TenantId, other.TenantId);
			num = num != 0 ? num : string.CompareOrdinal(UserName, other.UserName);
			return num != 0 ? num : string.CompareOrdinal(AccessToken, other.AccessToken);
		}

		/// <summary>
		/// The comparer is ignored; this is the record's own equality.
		/// </summary>
		public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as EntraIdCredentials);

		public int GetHashCode(IEqualityComparer comp) => GetHashCode();

		// The access token is not shown.
		public override string ToString() => "{ AccountId = \"" + AccountId + "\"; TenantId = \"" + TenantId + "\"; UserName = \"" + UserName + "\" }";
	}
}
