/*
 * Models the three ways of reaching a service (on-premises, cloud and CosmoAlpaca) and turns each
 * one into request URLs. ServiceInfo is a tagged union, and each variant wraps one settings
 * record. Each record builds a base URL for a ServiceEndPoint, and ServiceInfo.makeUrl then
 * appends a path and a query that carries the tenant. ServiceInfo.TryParse works in the other
 * direction: it classifies a connection string by its host name and the cosmoAlpacaHint flag, and
 * pairs the result with Credentials taken from the URL's user info. The other types are tag-based
 * unions and records with structural equality, ordering and hashing, and they combine field hashes
 * through HashStep.
 */
namespace Vallavan.Prism.BcService;

using System;
using System.Collections;
using System.Collections.Generic;

using Microsoft.FSharp.Core;

using Microsoft.FSharp.Collections;

using Vallavan.Basis;

/// <summary>
/// Holds the host-name constants and the URI and hashing helpers that the nested types below call
/// without qualification.
/// </summary>
public static class BcServiceInfo
{
	/// <summary>
	/// TryParse compares hosts against this value to recognise a cloud URL. It is also the host of
	/// the cloud Application base URL and the value Host returns for Cloud.
	/// </summary>
	public const string CloudHostName = "businesscentral.dynamics.com";
	/// <summary>
	/// Second cloud host, used by CloudServiceInfo.BaseUrl for the OData and developer endpoints.
	/// TryParse also accepts it as a cloud host.
	/// </summary>
	internal const string cloudApiHostName = "api.businesscentral.dynamics.com";

	/// <summary>
	/// Mixes value into a running hash: (hash &lt;&lt; 6) + (hash &gt;&gt; 2) + value + a fixed
	/// constant, in int arithmetic. Worked example: HashStep(1, 0) = 64 + 0 + 0 - 1640531527 =
	/// -1640531463. Callers fold fields one at a time, so the order of the calls changes the
	/// result.
	/// </summary>
	internal static int HashStep(int hash, int value)
	{
		return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
	}

	/// <summary>
	/// String hash that accepts null and maps it to 0. string.GetHashCode is randomized per process
	/// on modern .NET, so hashes built from it are only meaningful within one run.
	/// </summary>
	internal static int StringHash(string text)
	{
		if (text == null)
		{
			return 0;
		}
		return text.GetHashCode();
	}

	/// <summary>
	/// Keeps only the scheme, host and port of connectionString and replaces path and query with
	/// the fixed health path. For example, scheme https, host h, port 8443 and path /x keeps https,
	/// h and 8443 with the path api/alpaca/release/health. Returns ValueNone when the string is not
	/// an absolute URI.
	/// </summary>
	public static FSharpValueOption<Uri> CosmoAlpacaHealthUri(string connectionString)
	{
		Uri uri;
		if (Uri.TryCreate(connectionString, UriKind.Absolute, out uri))
		{
			var builder = new UriBuilder(uri.Scheme, uri.Host, uri.Port);
			builder.Path = "api/alpaca/release/health";
			return FSharpValueOption<Uri>.NewValueSome(builder.Uri);
		}
		return FSharpValueOption<Uri>.ValueNone;
	}

	/// <summary>
	/// Turns any exception from the UriBuilder constructor into None. The null return is how F#
	/// represents None for FSharpOption, so callers such as makeUrl test the result against null.
	/// </summary>
	public static FSharpOption<UriBuilder> TryUriBuilder(string uriString)
	{
		try
		{
			return FSharpOption<UriBuilder>.Some(new UriBuilder(uriString));
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Applies the same exception-to-None wrapping to the scheme/host/port constructor, for example
	/// when the port is out of range.
	/// </summary>
	public static FSharpOption<UriBuilder> TryUriBuilder(string scheme, string host, int port)
	{
		try
		{
			return FSharpOption<UriBuilder>.Some(
				new UriBuilder(scheme, host, port));
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Accepts only absolute URIs whose scheme is http or https. An ordinal comparison is enough
	/// because Uri reports schemes in lower case. Any other scheme gives ValueNone, the same as an
	/// unparsable string.
	/// </summary>
	internal static FSharpValueOption<Uri> TryHttpUri(string url)
	{
		Uri optUri = null;
		if (Uri.TryCreate(url, UriKind.Absolute, out optUri))
		{
			var scheme = optUri.Scheme;
			if (string.Equals(scheme, "http") || string.Equals(scheme, "https"))
			{
				return FSharpValueOption<Uri>.NewValueSome(optUri);
			}
			return FSharpValueOption<Uri>.ValueNone;
		}
		return FSharpValueOption<Uri>.ValueNone;
	}

	/// <summary>
	/// Returns the segment at segmentNo with its slashes trimmed, or an empty string when the array
	/// is too short. For a URI with path /BC/, Uri.Segments is ["/", "BC/"], so index 1 gives "BC"
	/// and index 2 gives "".
	/// </summary>
	internal static string SegmentAt(string[] segments, int segmentNo)
	{
		if (segments.Length >= segmentNo + 1)
		{
			return segments[segmentNo].Trim('/');
		}
		return "";
	}

	/// <summary>
	/// Removes one trailing occurrence of suffix, so ("BCrest", "rest") gives "BC"; otherwise text
	/// is returned unchanged. This overload of EndsWith is culture-sensitive.
	/// </summary>
	internal static string TrimSuffix(string text, string suffix) => text.EndsWith(suffix) ? text[..^suffix.Length] : text;

	/// <summary>
	/// Finds a query parameter by name, ignoring case, and returns its unescaped value or None. For
	/// the query ?tenant=a%20b&amp;flag: split on '&amp;', drop flag because it has no '=', split
	/// the rest on '=', and QueryValueMatcher picks the first matching key, giving Some "a b".
	/// </summary>
	internal static FSharpOption<string> TryQueryParameter(Uri uri, string name)
	{
		// TrimStart removes the leading '?' that Uri.Query includes. An empty query becomes one
		// empty piece, which the '=' filter removes, so the result is None.
		var query = uri.Query.TrimStart('?');
		var args = ArrayModule.Filter<string>(ContainsEquals.Instance, query.Split('&', StringSplitOptions.None));
		if (object.ReferenceEquals(args, null))
		{
			throw new ArgumentNullException("array");
		}
		var pairs = new Tuple<string, string>[args.Length];
		for (int j = 0; j < pairs.Length; j = j + 1)
		{
			// Only the text between the first and second '=' becomes the value, so a=b=c yields
			// the value b.
			var keyValue = args[j].Split('=', StringSplitOptions.None);
			pairs[j] = new Tuple<string, string>(keyValue[0], keyValue[1]);
		}
		// TryPick stops at the first pair whose key matches, so a repeated parameter yields its
		// first occurrence.
		return ArrayModule.TryPick<Tuple<string, string>, string>(new QueryValueMatcher(name), pairs);
	}

	/// <summary>
	/// Union with one shared instance per case, naming the three endpoint families a base URL can
	/// be built for. Tags 1 and 2 select ODataServices and DevServices in each BaseUrl switch, and
	/// any other tag falls through to the Application branch.
	/// </summary>
	[Serializable]
	public sealed class ServiceEndPoint : IEquatable<ServiceEndPoint>, IStructuralEquatable, IComparable<ServiceEndPoint>,
		IComparable, IStructuralComparable
	{
		/// <summary>
		/// Case number. Equality, ordering and hashing depend only on this value, so two instances
		/// with the same tag are equal whether or not they are the shared instances.
		/// </summary>
		internal readonly int _tag;
		internal static readonly ServiceEndPoint _unique_Application =
			new ServiceEndPoint(0);
		internal static readonly ServiceEndPoint _unique_ODataServices =
			new ServiceEndPoint(1);
		internal static readonly ServiceEndPoint _unique_DevServices =
			new ServiceEndPoint(2);

		internal ServiceEndPoint(int _tag)
		{
			this._tag = _tag;
		}

		public static ServiceEndPoint Application
		{
			get
			{
				return _unique_Application;
			}
		}

		public bool IsApplication
		{
			get
			{
				return Tag == 0;
			}
		}

		public static ServiceEndPoint ODataServices
		{
			get
			{
				return _unique_ODataServices;
			}
		}

		public bool IsODataServices
		{
			get
			{
				return Tag == 1;
			}
		}

		public static ServiceEndPoint DevServices
		{
			get
			{
				return _unique_DevServices;
			}
		}

		public bool IsDevServices
		{
			get
			{
				return Tag == 2;
			}
		}

		public int Tag
		{
			get
			{
				return _tag;
			}
		}

		/// <summary>
		/// Orders by the difference of the tags, so DevServices compared with Application gives 2.
		/// A null argument returns 1. The object overloads cast their argument, so they throw
		/// InvalidCastException for other types.
		/// </summary>
		public int CompareTo(ServiceEndPoint obj)
		{
			if (obj != null)
			{
				return _tag - obj._tag;
			}
			return 1;
		}

		public int CompareTo(object obj)
		{
			return CompareTo((ServiceEndPoint)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			return CompareTo((ServiceEndPoint)obj);
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			return _tag;
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(ServiceEndPoint obj, IEqualityComparer comp)
		{
			return obj != null && _tag == obj._tag;
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			var other = obj as ServiceEndPoint;
			if (other != null)
			{
				return Equals(other, comp);
			}
			return false;
		}

		/// <summary>
		/// Tag 0, and any tag other than 1 or 2, prints as the application service.
		/// </summary>
		public override string ToString()
		{
			switch (Tag)
			{
				case 1:
					return "OData services";
				case 2:
					return "Developer services";
				default:
					return "Application service";
			}
		}

		public bool Equals(ServiceEndPoint obj)
		{
			return obj != null && _tag == obj._tag;
		}

		public sealed override bool Equals(object obj)
		{
			var other = obj as ServiceEndPoint;
			if (other != null)
			{
				return Equals(other);
			}
			return false;
		}
	}

	/// <summary>
	/// Uses the same tag-only pattern as ServiceEndPoint, here for the authentication scheme.
	/// CredentialIdentifier.AuthType and ServiceInfo.AuthType return these instances, and their
	/// ToString text ends up in TelemetryArgs.
	/// </summary>
	[Serializable]
	[RequireQualifiedAccess]
	public sealed class AuthType : IEquatable<AuthType>, IStructuralEquatable, IComparable<AuthType>,
		IComparable, IStructuralComparable
	{
		internal readonly int _tag;
		internal static readonly AuthType _unique_Windows = new AuthType(0);
		internal static readonly AuthType _unique_Basic = new AuthType(1);
		internal static readonly AuthType _unique_EntraId = new AuthType(2);

		internal AuthType(int _tag)
		{
			this._tag = _tag;
		}

		public static AuthType Windows
		{
			get
			{
				return _unique_Windows;
			}
		}

		public bool IsWindows
		{
			get
			{
				return Tag == 0;
			}
		}

		public static AuthType Basic
		{
			get
			{
				return _unique_Basic;
			}
		}

		public bool IsBasic
		{
			get
			{
				return Tag == 1;
			}
		}

		public static AuthType EntraId
		{
			get
			{
				return _unique_EntraId;
			}
		}

		public bool IsEntraId
		{
			get
			{
				return Tag == 2;
			}
		}

		public int Tag
		{
			get
			{
				return _tag;
			}
		}

		public override string ToString()
		{
			switch (Tag)
			{
				case 1:
					return "Basic";
				case 2:
					return "EntraId";
				default:
					return "Windows";
			}
		}

		/// <summary>
		/// Orders Windows &lt; Basic &lt; EntraId by tag; a null argument returns 1.
		/// </summary>
		public int CompareTo(AuthType obj)
		{
			if (obj != null)
			{
				return _tag - obj._tag;
			}
			return 1;
		}

		public int CompareTo(object obj)
		{
			return CompareTo((AuthType)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			return CompareTo((AuthType)obj);
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			return _tag;
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(AuthType obj, IEqualityComparer comp)
		{
			return obj != null && _tag == obj._tag;
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			var other = obj as AuthType;
			if (other != null)
			{
				return Equals(other, comp);
			}
			return false;
		}

		public bool Equals(AuthType obj)
		{
			return obj != null && _tag == obj._tag;
		}

		public sealed override bool Equals(object obj)
		{
			var other = obj as AuthType;
			if (other != null)
			{
				return Equals(other);
			}
			return false;
		}
	}

	/// <summary>
	/// Union that identifies which credential to use: Windows is one shared instance, Basic carries
	/// one string item, and EntraId carries an account id. The variant is the runtime subclass, and
	/// Tag, ToString, equality, ordering and hashing all branch on it with type tests.
	/// </summary>
	[Serializable]
	[RequireQualifiedAccess]
	public abstract class CredentialIdentifier : IEquatable<CredentialIdentifier>,
		IStructuralEquatable, IComparable<CredentialIdentifier>, IComparable, IStructuralComparable
	{
		/// <summary>
		/// Created once and returned by the Windows property. Equality goes by tag, so any _Windows
		/// instance compares equal to it.
		/// </summary>
		internal static readonly CredentialIdentifier _unique_Windows = new _Windows();

		internal CredentialIdentifier()
		{
		}

		public static CredentialIdentifier Windows
		{
			get
			{
				return _unique_Windows;
			}
		}

		public bool IsWindows
		{
			get
			{
				return this is _Windows;
			}
		}

		public static CredentialIdentifier NewBasic(string item)
		{
			return new Basic(item);
		}

		public bool IsBasic
		{
			get
			{
				return this is Basic;
			}
		}

		public static CredentialIdentifier NewEntraId(string _accountId)
		{
			return new EntraId(_accountId);
		}

		public bool IsEntraId
		{
			get
			{
				return this is EntraId;
			}
		}

		/// <summary>
		/// Derived from the subclass rather than stored. The values 0, 1 and 2 match the tags of
		/// the AuthType instances that AuthType returns.
		/// </summary>
		public int Tag
		{
			get
			{
				int result;
				if (this is EntraId)
				{
					result = 2;
				}
				else if (this is Basic)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		/// <summary>
		/// Quotes text for ToString and prints null as the bare word null. So Basic with item "u"
		/// shows as Basic "u", and with a null item as Basic null.
		/// </summary>
		private static string Quote(string text)
		{
			if (text == null)
			{
				return "null";
			}
			return "\"" + text + "\"";
		}

		public override string ToString()
		{
			if (this is Basic basic)
			{
				return "Basic " + Quote(basic.item);
			}
			if (this is EntraId entraId)
			{
				return "EntraId " + Quote(entraId._accountId);
			}
			return "Windows";
		}

		public int CompareTo(CredentialIdentifier obj)
		{
			return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
		}

		public int CompareTo(object obj)
		{
			return CompareTo((CredentialIdentifier)obj);
		}

		/// <summary>
		/// Orders first by tag, then by ordinal comparison of the payload string; comp is not
		/// consulted. The casts of other to Basic or EntraId succeed because equal tags mean the
		/// same subclass.
		/// </summary>
		public int CompareTo(object obj, IComparer comp)
		{
			var other = (CredentialIdentifier)obj;
			if (other == null)
			{
				return 1;
			}
			var tag = Tag;
			var otherTag = other.Tag;
			if (tag != otherTag)
			{
				return tag - otherTag;
			}
			if (this is Basic basic)
			{
				return string.CompareOrdinal(basic.item, ((Basic)other).item);
			}
			if (this is EntraId entraId)
			{
				return string.CompareOrdinal(entraId._accountId, ((EntraId)other)._accountId);
			}
			return 0;
		}

		/// <summary>
		/// Windows hashes to its tag 0. Basic and EntraId fold their string hash into seed 1 or 2,
		/// so Basic with a null item gives HashStep(1, 0) = -1640531463.
		/// </summary>
		public int GetHashCode(IEqualityComparer comp)
		{
			if (this is Basic basic)
			{
				return HashStep(1, StringHash(basic.item));
			}
			if (this is EntraId entraId)
			{
				return HashStep(2, StringHash(entraId._accountId));
			}
			return Tag;
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// Ignores comp and falls back to ordinal string equality through
		/// Equals(CredentialIdentifier).
		/// </summary>
		public bool Equals(CredentialIdentifier obj, IEqualityComparer comp)
		{
			return Equals(obj);
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			var other = obj as CredentialIdentifier;
			if (other != null)
			{
				return Equals(other, comp);
			}
			return false;
		}

		/// <summary>
		/// Maps each variant to the AuthType instance with the same tag; anything that is neither
		/// Basic nor EntraId maps to Windows.
		/// </summary>
		public AuthType AuthType
		{
			get
			{
				if (this is Basic)
				{
					return AuthType.Basic;
				}
				if (this is EntraId)
				{
					return AuthType.EntraId;
				}
				return AuthType.Windows;
			}
		}

		/// <summary>
		/// Checks the tag first so that the casts of obj below succeed. Payload strings are
		/// compared ordinally, and two null payloads count as equal.
		/// </summary>
		public bool Equals(CredentialIdentifier obj)
		{
			if (obj == null || Tag != obj.Tag)
			{
				return false;
			}
			if (this is Basic basic)
			{
				return string.Equals(basic.item, ((Basic)obj).item);
			}
			if (this is EntraId entraId)
			{
				return string.Equals(entraId._accountId, ((EntraId)obj)._accountId);
			}
			return true;
		}

		public sealed override bool Equals(object obj)
		{
			var other = obj as CredentialIdentifier;
			if (other != null)
			{
				return Equals(other);
			}
			return false;
		}

		/// <summary>
		/// Internal, so code outside the assembly reaches this case only through the Windows
		/// property.
		/// </summary>
		[Serializable]
		internal class _Windows : CredentialIdentifier
		{
			internal _Windows()
			{
			}
		}

		[Serializable]
		public class Basic : CredentialIdentifier
		{
			internal readonly string item;

			internal Basic(string item)
			{
				this.item = item;
			}

			public string Item
			{
				get
				{
					return item;
				}
			}
		}

		[Serializable]
		public class EntraId : CredentialIdentifier
		{
			internal readonly string _accountId;

			internal EntraId(string _accountId)
			{
				this._accountId = _accountId;
			}

			public string accountId
			{
				get
				{
					return _accountId;
				}
			}
		}
	}

	/// <summary>
	/// Union that carries credential data: the Windows instance, or BasicCredentials /
	/// EntraIdCredentials wrapping records from BcCredentialManager. Unlike CredentialIdentifier,
	/// comparing, equating and hashing the payload are delegated to those records' own members, and
	/// the overloads that take a comparer pass comp on.
	/// </summary>
	[Serializable]
	[RequireQualifiedAccess]
	public abstract class Credentials : IEquatable<Credentials>,
		IStructuralEquatable, IComparable<Credentials>, IComparable, IStructuralComparable
	{
		internal static readonly Credentials _unique_WindowsCredentials =
			new _WindowsCredentials();

		internal Credentials()
		{
		}

		public static Credentials WindowsCredentials
		{
			get
			{
				return _unique_WindowsCredentials;
			}
		}

		public bool IsWindowsCredentials
		{
			get
			{
				return this is _WindowsCredentials;
			}
		}

		public static Credentials NewBasicCredentials(BcCredentialManager.BasicCredentials item)
		{
			return new BasicCredentials(item);
		}

		public bool IsBasicCredentials
		{
			get
			{
				return this is BasicCredentials;
			}
		}

		public static Credentials NewEntraIdCredentials(BcCredentialManager.EntraIdCredentials item)
		{
			return new EntraIdCredentials(item);
		}

		public bool IsEntraIdCredentials
		{
			get
			{
				return this is EntraIdCredentials;
			}
		}

		public int Tag
		{
			get
			{
				int result;
				if (this is EntraIdCredentials)
				{
					result = 2;
				}
				else if (this is BasicCredentials)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		public int CompareTo(Credentials obj)
		{
			return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
		}

		public int CompareTo(object obj)
		{
			return CompareTo((Credentials)obj);
		}

		/// <summary>
		/// Orders by tag first (Windows 0, Basic 1, EntraId 2), then by the payload record's
		/// CompareTo with comp. The cast of other to the matching subclass relies on the tags being
		/// equal.
		/// </summary>
		public int CompareTo(object obj, IComparer comp)
		{
			var other = (Credentials)obj;
			if (other == null)
			{
				return 1;
			}
			var tag = Tag;
			var otherTag = other.Tag;
			if (tag != otherTag)
			{
				return tag - otherTag;
			}
			if (this is BasicCredentials basicCredentials)
			{
				return basicCredentials.item.CompareTo((object)((BasicCredentials)other).item, comp);
			}
			if (this is EntraIdCredentials entraIdCredentials)
			{
				return entraIdCredentials.item.CompareTo((object)((EntraIdCredentials)other).item, comp);
			}
			return 0;
		}

		/// <summary>
		/// Windows hashes to 0. Otherwise the payload record's hash, computed with comp, is folded
		/// into seed 1 or 2 with HashStep.
		/// </summary>
		public int GetHashCode(IEqualityComparer comp)
		{
			if (this is BasicCredentials basicCredentials)
			{
				return HashStep(1, basicCredentials.item.GetHashCode(comp));
			}
			if (this is EntraIdCredentials entraIdCredentials)
			{
				return HashStep(2, entraIdCredentials.item.GetHashCode(comp));
			}
			return Tag;
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(Credentials obj, IEqualityComparer comp)
		{
			if (obj == null || Tag != obj.Tag)
			{
				return false;
			}
			if (this is BasicCredentials basicCredentials)
			{
				return basicCredentials.item.Equals(((BasicCredentials)obj).item, comp);
			}
			if (this is EntraIdCredentials entraIdCredentials)
			{
				return entraIdCredentials.item.Equals(((EntraIdCredentials)obj).item, comp);
			}
			return true;
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			var other = obj as Credentials;
			if (other != null)
			{
				return Equals(other, comp);
			}
			return false;
		}

		/// <summary>
		/// Prints the variant name followed by the payload record's own ToString.
		/// </summary>
		public override string ToString()
		{
			if (this is BasicCredentials basicCredentials)
			{
				return "Basic " + basicCredentials.item.ToString();
			}
			if (this is EntraIdCredentials entraIdCredentials)
			{
				return "EntraId " + entraIdCredentials.item.ToString();
			}
			return "Windows";
		}

		public bool Equals(Credentials obj)
		{
			if (obj == null || Tag != obj.Tag)
			{
				return false;
			}
			if (this is BasicCredentials basicCredentials)
			{
				return basicCredentials.item.Equals(((BasicCredentials)obj).item);
			}
			if (this is EntraIdCredentials entraIdCredentials)
			{
				return entraIdCredentials.item.Equals(((EntraIdCredentials)obj).item);
			}
			return true;
		}

		public sealed override bool Equals(object obj)
		{
			var other = obj as Credentials;
			if (other != null)
			{
				return Equals(other);
			}
			return false;
		}

		[Serializable]
		internal class _WindowsCredentials : Credentials
		{
			internal _WindowsCredentials()
			{
			}
		}

		[Serializable]
		public class BasicCredentials : Credentials
		{
			internal readonly BcCredentialManager.BasicCredentials item;

			internal BasicCredentials(BcCredentialManager.BasicCredentials item)
			{
				this.item = item;
			}

			public BcCredentialManager.BasicCredentials Item
			{
				get
				{
					return item;
				}
			}
		}

		[Serializable]
		public class EntraIdCredentials : Credentials
		{
			internal readonly BcCredentialManager.EntraIdCredentials item;

			internal EntraIdCredentials(BcCredentialManager.EntraIdCredentials item)
			{
				this.item = item;
			}

			public BcCredentialManager.EntraIdCredentials Item
			{
				get
				{
					return item;
				}
			}
		}
	}

	/// <summary>
	/// Transport settings for one endpoint: whether to use https, and an optional port. ValueNone
	/// means OnPremServiceInfo.BaseUrl picks the default port for that endpoint.
	/// </summary>
	[Serializable]
	public sealed class EndPointInfo : IEquatable<EndPointInfo>, IStructuralEquatable, IComparable<EndPointInfo>,
		IComparable, IStructuralComparable
	{
		internal bool useSsl;
		internal FSharpValueOption<ushort> port;

		public bool UseSsl
		{
			get
			{
				return useSsl;
			}
		}

		public FSharpValueOption<ushort> Port
		{
			get
			{
				return port;
			}
		}

		public EndPointInfo(bool useSsl, FSharpValueOption<ushort> port)
		{
			this.useSsl = useSsl;
			this.port = port;
		}

		/// <summary>
		/// Renders in record style: a port of ValueSome 7048 prints as ValueSome 7048us, and an
		/// absent port as ValueNone.
		/// </summary>
		public override string ToString()
		{
			var portText = port.Tag == 1 ? "ValueSome " + port.Item + "us" : "ValueNone";
			return "{ UseSsl = " + (useSsl ? "true" : "false") + "\n  Port = " + portText + " }";
		}

		public int CompareTo(EndPointInfo obj)
		{
			return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
		}

		public int CompareTo(object obj)
		{
			return CompareTo((EndPointInfo)obj);
		}

		/// <summary>
		/// Orders by useSsl first (false before true), then by port through F# structural
		/// comparison; a null argument returns 1.
		/// </summary>
		public int CompareTo(object obj, IComparer comp)
		{
			var other = (EndPointInfo)obj;
			if (other != null)
			{
				var num = (useSsl ? 1 : 0) - (other.useSsl ? 1 : 0);
				if (num != 0)
				{
					return num;
				}
				return port.CompareTo((object)other.port, comp);
			}
			return 1;
		}

		/// <summary>
		/// Folds port first and useSsl second, starting from seed 0. Equals checks the same two
		/// fields, so equal instances hash the same.
		/// </summary>
		public int GetHashCode(IEqualityComparer comp)
		{
			var num = HashStep(0, port.GetHashCode(comp));
			num = HashStep(num, useSsl ? 1 : 0);
			return num;
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(EndPointInfo obj, IEqualityComparer comp)
		{
			if (obj != null)
			{
				if (useSsl == obj.useSsl)
				{
					return port.Equals((object)obj.port, comp);
				}
				return false;
			}
			return false;
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			var other = obj as EndPointInfo;
			if (other != null)
			{
				return Equals(other, comp);
			}
			return false;
		}

		/// <summary>
		/// Returns a new instance on each call: plain http with no explicit port.
		/// </summary>
		public static EndPointInfo Default
		{
			get
			{
				return new EndPointInfo(false, FSharpValueOption<ushort>.ValueNone);
			}
		}

		/// <summary>
		/// Collapses a port equal to defaultPort, or 0, to ValueNone so that only ports that need
		/// recording are stored. TryParse passes 0 when the URI port did not fit in a ushort.
		/// Example: (80, 80) gives ValueNone and (7047, 80) gives ValueSome 7047.
		/// </summary>
		public static FSharpValueOption<ushort> NonDefaultPortVOption(ushort port, ushort defaultPort)
		{
			if (port == defaultPort || port == 0)
			{
				return FSharpValueOption<ushort>.ValueNone;
			}
			return FSharpValueOption<ushort>.NewValueSome(port);
		}

		public bool Equals(EndPointInfo obj)
		{
			if (obj != null)
			{
				if (useSsl == obj.useSsl)
				{
					// Compares ports with F# structural equality on the value option: ValueNone
					// equals only ValueNone, and two ValueSome values compare their ports.
					return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpValueOption<ushort>>(port, obj.port);
				}
				return false;
			}
			return false;
		}

		public sealed override bool Equals(object obj)
		{
			var other = obj as EndPointInfo;
			if (other != null)
			{
				return Equals(other);
			}
			return false;
		}
	}

	/// <summary>
	/// Settings for an on-premises server: host, instance path segment, optional tenant, credential
	/// identifier, and a separate EndPointInfo for the application, OData and developer endpoints.
	/// BaseUrl combines these per ServiceEndPoint. Comparison goes field by field in declaration
	/// order and stops at the first difference.
	/// </summary>
	[Serializable]
	public sealed class OnPremServiceInfo : IEquatable<OnPremServiceInfo>, IStructuralEquatable,
		IComparable<OnPremServiceInfo>, IComparable, IStructuralComparable
	{
		internal string hostName;
		internal string instance;
		/// <summary>
		/// Optional tenant. For OnPrem services, makeUrl turns Some into a tenant= query parameter
		/// on each URL it builds.
		/// </summary>
		internal FSharpOption<string> tenant;
		internal CredentialIdentifier identifier;
		internal EndPointInfo applicationService;
		internal EndPointInfo oDataServices;
		internal EndPointInfo developerServices;

		public string HostName
		{
			get
			{
				return hostName;
			}
		}

		public string Instance
		{
			get
			{
				return instance;
			}
		}

		public FSharpOption<string> Tenant
		{
			get
			{
				return tenant;
			}
		}

		public CredentialIdentifier Identifier
		{
			get
			{
				return identifier;
			}
		}

		public EndPointInfo ApplicationService
		{
			get
			{
				return applicationService;
			}
		}

		public EndPointInfo ODataServices
		{
			get
			{
				return oDataServices;
			}
		}

		public EndPointInfo DeveloperServices
		{
			get
			{
				return developerServices;
			}
		}

		public OnPremServiceInfo(
			string hostName,
			string instance,
			FSharpOption<string> tenant,
			CredentialIdentifier identifier,
			EndPointInfo applicationService,
			EndPointInfo oDataServices,
			EndPointInfo developerServices)
		{
			this.hostName = hostName;
			this.instance = instance;
			this.tenant = tenant;
			this.identifier = identifier;
			this.applicationService = applicationService;
			this.oDataServices = oDataServices;
			this.developerServices = developerServices;
		}

		public int CompareTo(OnPremServiceInfo obj)
		{
			return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
		}

		public int CompareTo(object obj)
		{
			return CompareTo((OnPremServiceInfo)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			var other = (OnPremServiceInfo)obj;
			if (other == null)
			{
				return 1;
			}
			// Host and instance compare ordinally. The tenant option goes through F# generic
			// comparison, and the identifier and endpoint records each use their own CompareTo
			// with comp.
			var num = string.CompareOrdinal(hostName, other.hostName);
			if (num != 0)
			{
				return num;
			}
			num = string.CompareOrdinal(instance, other.instance);
			if (num != 0)
			{
				return num;
			}
			num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic
					<FSharpOption<string>>(comp, tenant, other.tenant);
			if (num != 0)
			{
				return num;
			}
			num = identifier.CompareTo((object)other.identifier, comp);
			if (num != 0)
			{
				return num;
			}
			num = applicationService.CompareTo((object)other.applicationService, comp);
			if (num != 0)
			{
				return num;
			}
			num = oDataServices.CompareTo((object)other.oDataServices, comp);
			if (num != 0)
			{
				return num;
			}
			return developerServices.CompareTo((object)other.developerServices, comp);
		}

		/// <summary>
		/// Folds the fields in reverse declaration order from seed 0. StringHash handles a null
		/// host or instance, and the tenant goes through the F# generic hash, which accepts None.
		/// </summary>
		public int GetHashCode(IEqualityComparer comp)
		{
			var num = 0;
			num = HashStep(num, developerServices.GetHashCode(comp));
			num = HashStep(num, oDataServices.GetHashCode(comp));
			num = HashStep(num, applicationService.GetHashCode(comp));
			num = HashStep(num, identifier.GetHashCode(comp));
			num = HashStep(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic
						<FSharpOption<string>>(comp, tenant));
			num = HashStep(num, StringHash(instance));
			num = HashStep(num, StringHash(hostName));
			return num;
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(OnPremServiceInfo obj, IEqualityComparer comp)
		{
			if (obj == null)
			{
				return false;
			}
			return string.Equals(hostName, obj.hostName)
				&& string.Equals(instance, obj.instance)
				&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic
					<FSharpOption<string>>(comp, tenant, obj.tenant)
				&& identifier.Equals(obj.identifier, comp)
				&& applicationService.Equals(obj.applicationService, comp)
				&& oDataServices.Equals(obj.oDataServices, comp)
				&& developerServices.Equals(obj.developerServices, comp);
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			var other = obj as OnPremServiceInfo;
			if (other != null)
			{
				return Equals(other, comp);
			}
			return false;
		}

		/// <summary>
		/// Returns a fresh default on each call: empty host and instance, no tenant, the Windows
		/// identifier, and all three endpoints plain http with default ports. TryParse copies the
		/// identifier and the OData and developer endpoints from it.
		/// </summary>
		public static OnPremServiceInfo Default
		{
			get
			{
				return new OnPremServiceInfo("", "", null, CredentialIdentifier.Windows,
					new EndPointInfo(false, FSharpValueOption<ushort>.ValueNone),
					new EndPointInfo(false, FSharpValueOption<ushort>.ValueNone),
					new EndPointInfo(false, FSharpValueOption<ushort>.ValueNone));
			}
		}

		public string BaseUrl(ServiceEndPoint endPoint)
		{
			bool isHttps;
			ushort port;
			switch (endPoint.Tag)
			{
				case 1:
					isHttps = oDataServices.useSsl;
					port = oDataServices.port.Tag == 1 ? oDataServices.port.Item : (ushort)7048;
					break;
				case 2:
					isHttps = developerServices.useSsl;
					port = developerServices.port.Tag == 1 ? developerServices.port.Item : (ushort)7049;
					break;
				default:
					isHttps = applicationService.useSsl;
					// Only the application endpoint's default port depends on its scheme; the
					// OData and developer defaults stay fixed even when useSsl is true.
					var defaultPort = applicationService.useSsl ? (ushort)443 : (ushort)80;
					port = applicationService.port.Tag == 1 ? applicationService.port.Item : defaultPort;
					break;
			}
			var scheme = isHttps ? "https" : "http";
			var root = scheme + "://" + hostName + ":" + port.ToString() + "/";
			switch (endPoint.Tag)
			{
				case 1:
					return root + instance + "/api/microsoft/automation/v2.0/";
				case 2:
					return root + instance + "/dev/";
				default:
					// Application URLs end with the instance and have no trailing slash.
					// ApplicationUrl and EndPointUri append an empty path to them.
					return root + instance;
			}
		}

		/// <summary>
		/// Builds an on-prem: URI string from the application scheme, host, explicit application
		/// port (empty when unset), instance, tenant, and the OData and developer port options,
		/// separated by ':'. The tenant part carries its own leading ':', so a present tenant is
		/// preceded by two colons.
		/// </summary>
		public override string ToString()
		{
			var scheme = applicationService.useSsl ? "https" : "http";
			var port = applicationService.port.Tag == 1 ? applicationService.port.Item.ToString() : "";
			var tenantPart = tenant != null ? ":" + tenant.Value : "";
			return new Uri("on-prem:" + scheme + ":" + hostName + ":" + port + ":" + instance + ":" + tenantPart
					+ ":" + oDataServices.port.ToString() + ":" + developerServices.port.ToString())
				.ToString();
		}

		public bool Equals(OnPremServiceInfo obj)
		{
			if (obj == null)
			{
				return false;
			}
			return string.Equals(hostName, obj.hostName)
				&& string.Equals(instance, obj.instance)
				&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic
					<FSharpOption<string>>(tenant, obj.tenant)
				&& identifier.Equals(obj.identifier)
				&& applicationService.Equals(obj.applicationService)
				&& oDataServices.Equals(obj.oDataServices)
				&& developerServices.Equals(obj.developerServices);
		}

		public sealed override bool Equals(object obj)
		{
			var other = obj as OnPremServiceInfo;
			if (other != null)
			{
				return Equals(other);
			}
			return false;
		}
	}

	/// <summary>
	/// Cloud environment, identified by the environment name and an optional tenant, where an empty
	/// string means no tenant. accountId also takes part in equality, ordering and hashing.
	/// </summary>
	[Serializable]
	public sealed class CloudServiceInfo : IEquatable<CloudServiceInfo>, IStructuralEquatable,
		IComparable<CloudServiceInfo>, IComparable, IStructuralComparable
	{
		internal string environment;
		internal string tenant;
		internal string accountId;

		public string Environment
		{
			get
			{
				return environment;
			}
		}

		public string Tenant
		{
			get
			{
				return tenant;
			}
		}

		public string AccountId
		{
			get
			{
				return accountId;
			}
		}

		public CloudServiceInfo(string environment, string tenant, string accountId)
		{
			this.environment = environment;
			this.tenant = tenant;
			this.accountId = accountId;
		}

		public int CompareTo(CloudServiceInfo obj)
		{
			return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
		}

		public int CompareTo(object obj)
		{
			return CompareTo((CloudServiceInfo)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			var other = (CloudServiceInfo)obj;
			if (other == null)
			{
				return 1;
			}
			var num = string.CompareOrdinal(environment, other.environment);
			if (num != 0)
			{
				return num;
			}
			num = string.CompareOrdinal(tenant, other.tenant);
			if (num != 0)
			{
				return num;
			}
			return string.CompareOrdinal(accountId, other.accountId);
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			var num = 0;
			num = HashStep(num, StringHash(accountId));
			num = HashStep(num, StringHash(tenant));
			num = HashStep(num, StringHash(environment));
			return num;
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// Ignores comp; all three fields are compared with ordinal string equality.
		/// </summary>
		public bool Equals(CloudServiceInfo obj, IEqualityComparer comp)
		{
			return Equals(obj);
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			var other = obj as CloudServiceInfo;
			if (other != null)
			{
				return Equals(other, comp);
			}
			return false;
		}

		public static CloudServiceInfo Default
		{
			get
			{
				return new CloudServiceInfo("", "", "");
			}
		}

		/// <summary>
		/// Puts the tenant in front of the environment when the tenant is non-empty. The OData and
		/// developer endpoints use the API host, and the application endpoint uses CloudHostName.
		/// Example: tenant t, environment Production and OData give https, the API host, and path
		/// /v2.0/t/Production/ followed by the automation API suffix. tenant must not be null
		/// because its Length is read.
		/// </summary>
		public string BaseUrl(ServiceEndPoint endPoint)
		{
			string env;
			if (tenant.Length > 0)
			{
				env = tenant + "/" + environment;
			}
			else
			{
				env = environment;
			}
			switch (endPoint.Tag)
			{
				case 1:
					return "https://" + cloudApiHostName + "/v2.0/" + env + "/api/microsoft/automation/v2.0/";
				case 2:
					return "https://" + cloudApiHostName + "/v2.0/" + env + "/dev/";
				default:
					return "https://" + CloudHostName + "/" + env + "/";
			}
		}

		/// <summary>
		/// Produces a cloud: URI from the tenant and environment; accountId is not included.
		/// </summary>
		public override string ToString()
		{
			return new Uri(
					"cloud:" + tenant + ":" + environment)
				.ToString();
		}

		/// <summary>
		/// All three strings are compared ordinally, and two nulls count as equal.
		/// </summary>
		public bool Equals(CloudServiceInfo obj)
		{
			if (obj != null)
			{
				return string.Equals(environment, obj.environment)
					&& string.Equals(tenant, obj.tenant)
					&& string.Equals(accountId, obj.accountId);
			}
			return false;
		}

		public sealed override bool Equals(object obj)
		{
			var other = obj as CloudServiceInfo;
			if (other != null)
			{
				return Equals(other);
			}
			return false;
		}
	}

	/// <summary>
	/// Settings for a CosmoAlpaca host: host name, container prefix, tenant and credential
	/// identifier. BaseUrl always uses https and the default port for it.
	/// </summary>
	[Serializable]
	public sealed class CosmoAlpacaServiceInfo : IEquatable<CosmoAlpacaServiceInfo>,
		IStructuralEquatable, IComparable<CosmoAlpacaServiceInfo>, IComparable, IStructuralComparable
	{
		internal string hostName;
		internal string container;
		internal string tenant;
		internal CredentialIdentifier identifier;

		public string HostName
		{
			get
			{
				return hostName;
			}
		}

		public string Container
		{
			get
			{
				return container;
			}
		}

		public string Tenant
		{
			get
			{
				return tenant;
			}
		}

		public CredentialIdentifier Identifier
		{
			get
			{
				return identifier;
			}
		}

		public CosmoAlpacaServiceInfo(
			string hostName,
			string container,
			string tenant,
			CredentialIdentifier identifier)
		{
			this.hostName = hostName;
			this.container = container;
			this.tenant = tenant;
			this.identifier = identifier;
		}

		public int CompareTo(CosmoAlpacaServiceInfo obj)
		{
			return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
		}

		public int CompareTo(object obj)
		{
			return CompareTo((CosmoAlpacaServiceInfo)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			var other = (CosmoAlpacaServiceInfo)obj;
			if (other == null)
			{
				return 1;
			}
			var num = string.CompareOrdinal(hostName, other.hostName);
			if (num != 0)
			{
				return num;
			}
			num = string.CompareOrdinal(container, other.container);
			if (num != 0)
			{
				return num;
			}
			num = string.CompareOrdinal(tenant, other.tenant);
			if (num != 0)
			{
				return num;
			}
			return identifier.CompareTo((object)other.identifier, comp);
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			var num = 0;
			num = HashStep(num, identifier.GetHashCode(comp));
			num = HashStep(num, StringHash(tenant));
			num = HashStep(num, StringHash(container));
			num = HashStep(num, StringHash(hostName));
			return num;
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(CosmoAlpacaServiceInfo obj, IEqualityComparer comp)
		{
			if (obj != null)
			{
				return string.Equals(hostName, obj.hostName)
					&& string.Equals(container, obj.container)
					&& string.Equals(tenant, obj.tenant)
					&& identifier.Equals(obj.identifier, comp);
			}
			return false;
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			var other = obj as CosmoAlpacaServiceInfo;
			if (other != null)
			{
				return Equals(other, comp);
			}
			return false;
		}

		/// <summary>
		/// Returns a fresh default on each call, with tenant "default" and a Basic identifier
		/// holding an empty string. TryParse builds the same values inline and keeps only the
		/// identifier.
		/// </summary>
		public static CosmoAlpacaServiceInfo Default
		{
			get
			{
				return new CosmoAlpacaServiceInfo("", "", "default",
					CredentialIdentifier.NewBasic(""));
			}
		}

		/// <summary>
		/// Joins the container directly to rest or dev with no slash between them, matching
		/// TryParse, which strips those suffixes from the first path segment. Example: host h and
		/// container BC give the paths /BCrest/ plus the automation API suffix for OData,
		/// /BCdev/dev/ for developer services, and /BC for the application.
		/// </summary>
		public string BaseUrl(ServiceEndPoint endPoint)
		{
			var str = "https://" + hostName + "/";
			switch (endPoint.Tag)
			{
				case 1:
					return str + container + "rest/api/microsoft/automation/v2.0/";
				case 2:
					return str + container + "dev/dev/";
				default:
					return str + container;
			}
		}

		/// <summary>
		/// Produces a cosmo-alpaca: URI from host, container and tenant; the identifier is not
		/// included.
		/// </summary>
		public override string ToString()
		{
			return new Uri("cosmo-alpaca:" + hostName + ":" + container + ":" + tenant)
				.ToString();
		}

		public bool Equals(CosmoAlpacaServiceInfo obj)
		{
			if (obj != null)
			{
				return string.Equals(hostName, obj.hostName)
					&& string.Equals(container, obj.container)
					&& string.Equals(tenant, obj.tenant)
					&& identifier.Equals(obj.identifier);
			}
			return false;
		}

		public sealed override bool Equals(object obj)
		{
			var other = obj as CosmoAlpacaServiceInfo;
			if (other != null)
			{
				return Equals(other);
			}
			return false;
		}
	}

	/// <summary>
	/// Top-level union over the three deployment kinds, where each variant wraps one service record
	/// in item. Ordering compares tags first (OnPrem 0, Cloud 1, CosmoAlpaca 2), then the records.
	/// The final branches of each method treat any instance that is neither Cloud nor CosmoAlpaca
	/// as OnPrem.
	/// </summary>
	[Serializable]
	[RequireQualifiedAccess]
	public abstract class ServiceInfo : IEquatable<ServiceInfo>, IStructuralEquatable,
		IComparable<ServiceInfo>, IComparable, IStructuralComparable
	{
		internal ServiceInfo()
		{
		}

		public static ServiceInfo NewOnPrem(OnPremServiceInfo item)
		{
			return new OnPrem(item);
		}

		public bool IsOnPrem
		{
			get
			{
				return this is OnPrem;
			}
		}

		public static ServiceInfo NewCloud(CloudServiceInfo item)
		{
			return new Cloud(item);
		}

		public bool IsCloud
		{
			get
			{
				return this is Cloud;
			}
		}

		public static ServiceInfo NewCosmoAlpaca(CosmoAlpacaServiceInfo item)
		{
			return new CosmoAlpaca(item);
		}

		public bool IsCosmoAlpaca
		{
			get
			{
				return this is CosmoAlpaca;
			}
		}

		public int Tag
		{
			get
			{
				int result;
				if (this is CosmoAlpaca)
				{
					result = 2;
				}
				else if (this is Cloud)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		public int CompareTo(ServiceInfo obj)
		{
			return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
		}

		public int CompareTo(object obj)
		{
			return CompareTo((ServiceInfo)obj);
		}

		/// <summary>
		/// Tag 0 is reported for anything that is neither Cloud nor CosmoAlpaca, and on that basis
		/// the last line casts both sides to OnPrem.
		/// </summary>
		public int CompareTo(object obj, IComparer comp)
		{
			var other = (ServiceInfo)obj;
			if (other == null)
			{
				return 1;
			}
			var tag = Tag;
			var otherTag = other.Tag;
			if (tag != otherTag)
			{
				return tag - otherTag;
			}
			if (this is Cloud cloud)
			{
				return cloud.item.CompareTo((object)((Cloud)other).item, comp);
			}
			if (this is CosmoAlpaca cosmoAlpaca)
			{
				return cosmoAlpaca.item.CompareTo((object)((CosmoAlpaca)other).item, comp);
			}
			return ((OnPrem)this).item.CompareTo((object)((OnPrem)other).item, comp);
		}

		/// <summary>
		/// Unlike the Windows cases of the other unions, OnPrem also folds its record into seed 0
		/// rather than returning the bare tag.
		/// </summary>
		public int GetHashCode(IEqualityComparer comp)
		{
			if (this is Cloud cloud)
			{
				return HashStep(1, cloud.item.GetHashCode(comp));
			}
			if (this is CosmoAlpaca cosmoAlpaca)
			{
				return HashStep(2, cosmoAlpaca.item.GetHashCode(comp));
			}
			return HashStep(0, ((OnPrem)this).item.GetHashCode(comp));
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(ServiceInfo obj, IEqualityComparer comp)
		{
			if (obj == null || Tag != obj.Tag)
			{
				return false;
			}
			if (this is Cloud cloud)
			{
				return cloud.item.Equals(((Cloud)obj).item, comp);
			}
			if (this is CosmoAlpaca cosmoAlpaca)
			{
				return cosmoAlpaca.item.Equals(((CosmoAlpaca)obj).item, comp);
			}
			return ((OnPrem)this).item.Equals(((OnPrem)obj).item, comp);
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			var other = obj as ServiceInfo;
			if (other != null)
			{
				return Equals(other, comp);
			}
			return false;
		}

		/// <summary>
		/// Builds request URLs. It takes the variant's BaseUrl for endPoint, appends path to the
		/// URI path, then sets the query to the tenant parameter followed by the caller's query,
		/// joined by '&amp;'. Example: OnPrem with tenant Some "a b" and the $top=1 query from
		/// CompaniesUrl gives the query tenant=a%20b&amp;$top=1.
		/// </summary>
		internal Uri makeUrl(ServiceEndPoint endPoint, string path, FSharpOption<string> query)
		{
			string baseUrl;
			if (this is Cloud cloud)
			{
				baseUrl = cloud.item.BaseUrl(endPoint);
			}
			else if (this is CosmoAlpaca cosmo)
			{
				baseUrl = cosmo.item.BaseUrl(endPoint);
			}
			else
			{
				baseUrl = ((OnPrem)this).item.BaseUrl(endPoint);
			}
			var parsed = TryUriBuilder(baseUrl);
			UriBuilder uriBuilder;
			if (parsed != null)
			{
				uriBuilder = parsed.Value;
			}
			else
			{
				// A base URL that fails to parse falls back to an empty UriBuilder instead of
				// throwing, so only the path and query are set on UriBuilder's defaults.
				uriBuilder = new UriBuilder();
			}
			// Plain string concatenation: path starts a new segment only when the base path ends
			// with '/', which the OData and developer base URLs do.
			uriBuilder.Path = uriBuilder.Path + path;
			FSharpOption<string> tenant;
			if (this is CosmoAlpaca cosmoAlpaca)
			{
				var item = cosmoAlpaca.item;
				// Cloud never adds a tenant. CosmoAlpaca sends tenant=default when its tenant is
				// empty. OnPrem sends its optional tenant as it is.
				if (item.tenant.Length == 0)
				{
					tenant = FSharpOption<string>.Some("default");
				}
				else
				{
					tenant = FSharpOption<string>.Some(item.tenant);
				}
			}
			else if (this is Cloud)
			{
				tenant = null;
			}
			else
			{
				tenant = ((OnPrem)this).item.tenant;
			}
			FSharpOption<string> tenantOption;
			if (tenant != null)
			{
				// Only the tenant value is escaped; the caller's query string is inserted
				// unchanged.
				tenantOption = FSharpOption<string>.Some("tenant=" + Uri.EscapeDataString(tenant.Value));
			}
			else
			{
				tenantOption = null;
			}
			var separator = "&";
			var list = FSharpList<FSharpOption<string>>.Cons(tenantOption,
				FSharpList<FSharpOption<string>>.Cons(query, FSharpList<FSharpOption<string>>.Empty));
			// Choose drops the None entries and the filter drops empty strings, so a missing
			// tenant or query leaves no stray '&'. With neither present, the query is empty.
			var parts = SeqModule.Filter<string>(IsNonEmpty.Instance,
				SeqModule.Choose<FSharpOption<string>, string>(Identity.Instance, list));
			uriBuilder.Query = StringModule.Concat(separator, parts);
			return uriBuilder.Uri;
		}

		public Uri ApplicationUrl
		{
			get
			{
				return makeUrl(ServiceEndPoint.Application, "", null);
			}
		}

		public Uri CompaniesUrl
		{
			get
			{
				// Asks only for the first company, through $top=1.
				return makeUrl(ServiceEndPoint.ODataServices, "companies/", FSharpOption<string>.Some("$top=1"));
			}
		}

		public Uri ExtensionsUrl(string companyId)
		{
			// companyId is inserted between the parentheses without escaping.
			var path = "companies(" + companyId + ")/extensions/";
			return makeUrl(ServiceEndPoint.ODataServices, path, null);
		}

		public Uri DevMetadataUrl
		{
			get
			{
				return makeUrl(ServiceEndPoint.DevServices, "metadata/", null);
			}
		}

		public Uri DevPackagesUrl
		{
			get
			{
				return makeUrl(ServiceEndPoint.DevServices, "packages/", null);
			}
		}

		public Uri EndPointUri(ServiceEndPoint endPoint)
		{
			return makeUrl(endPoint, "", null);
		}

		/// <summary>
		/// Returns the record's hostName for CosmoAlpaca and OnPrem, and CloudHostName for Cloud.
		/// The result is the same for every endPoint.
		/// </summary>
		public string Host(ServiceEndPoint endPoint)
		{
			if (this is CosmoAlpaca cosmoAlpaca)
			{
				return cosmoAlpaca.item.hostName;
			}
			if (this is Cloud)
			{
				return CloudHostName;
			}
			return ((OnPrem)this).item.hostName;
		}

		/// <summary>
		/// Parses a connection string into a ServiceInfo and matching Credentials, or returns
		/// ValueNone when it is not an http(s) URL. A cloud host yields Cloud with empty EntraId
		/// credentials. Otherwise user info becomes Basic credentials (Windows when there is none),
		/// and cosmoAlpacaHint chooses CosmoAlpaca over OnPrem. Example: srv:7047/BC?tenant=t
		/// becomes OnPrem with host srv, instance BC, tenant Some t, application port 7047 and
		/// Windows credentials.
		/// </summary>
		public static FSharpValueOption<Tuple<ServiceInfo, Credentials>> TryParse(
			string connectionString,
			bool cosmoAlpacaHint)
		{
			var optUri = TryHttpUri(connectionString);
			FSharpValueOption<Uri> match;
			if (optUri.Tag == 0)
			{
				if (connectionString.Contains("://"))
				{
					match = FSharpValueOption<Uri>.ValueNone;
				}
				else
				{
					match = TryHttpUri("http://" + connectionString);
				}
			}
			else
			{
				match = optUri;
			}
			if (match.Tag == 0)
			{
				return FSharpValueOption<Tuple<ServiceInfo, Credentials>>.ValueNone;
			}
			var uri = match.Item;
			var segments = uri.Segments;
			// Cloud hosts are matched ignoring case. The path then holds either a tenant GUID
			// followed by the environment, or just the environment.
			if (uri.Host.Equals(CloudHostName, StringComparison.CurrentCultureIgnoreCase)
				|| uri.Host.Equals(cloudApiHostName, StringComparison.CurrentCultureIgnoreCase))
			{
				var first = SegmentAt(segments, 1);
				var second = SegmentAt(segments, 2);
				Guid tenantId;
				string tenant;
				string environment;
				// The first segment counts as a tenant only when it parses as a GUID and a second
				// segment exists. The tenant is then rewritten in Guid's default lowercase
				// hyphenated form. Otherwise the first segment is the environment and the tenant
				// stays empty.
				if (Guid.TryParse(first, out tenantId) && second.Length > 0)
				{
					tenant = tenantId.ToString();
					environment = second;
				}
				else
				{
					tenant = "";
					environment = first;
				}
				// For cloud hosts, user info, port and query are ignored; accountId and all four
				// credential strings start empty.
				var cloud = NewCloud(new CloudServiceInfo(environment, tenant, ""));
				var entraIdCredentials =
					Credentials.NewEntraIdCredentials(
						new BcCredentialManager.EntraIdCredentials("", "", "", ""));
				return FSharpValueOption<Tuple<ServiceInfo, Credentials>>.NewValueSome(
					new Tuple<ServiceInfo, Credentials>(cloud, entraIdCredentials));
			}
			Credentials credentials;
			if (uri.UserInfo.Length > 0)
			{
				BcCredentialManager.BasicCredentials basicCredentials;
				// Splits user info at the first ':' only, so the password may itself contain ':'.
				// Only the password part goes through UnescapeDataString.
				if (uri.UserInfo.Contains(':'))
				{
					var array = uri.UserInfo.Split(':', 2, StringSplitOptions.None);
					basicCredentials = new BcCredentialManager.BasicCredentials(array[0],
						Uri.UnescapeDataString(array[1]));
				}
				else
				{
					basicCredentials = new BcCredentialManager.BasicCredentials(uri.UserInfo, "");
				}
				credentials = Credentials.NewBasicCredentials(basicCredentials);
			}
			else
			{
				credentials = Credentials.WindowsCredentials;
			}
			var optTenant = TryQueryParameter(uri, "tenant");
			var useSsl = string.Equals(uri.Scheme, "https");
			ushort parsedPort = 0;
			ushort port;
			// A port that does not fit in a ushort becomes 0, which NonDefaultPortVOption
			// collapses to ValueNone just like the scheme's default port. Example: a URL for host
			// srv with path /BC and no port has Port 80, the http default, so no port is stored.
			if (ushort.TryParse(uri.Port.ToString(), out parsedPort))
			{
				port = parsedPort;
			}
			else
			{
				port = 0;
			}
			ushort defaultPort;
			if (useSsl)
			{
				defaultPort = 443;
			}
			else
			{
				defaultPort = 80;
			}
			var endPoint = new EndPointInfo(useSsl,
							EndPointInfo.NonDefaultPortVOption(port, defaultPort));
			ServiceInfo serviceInfo;
			if (cosmoAlpacaHint)
			{
				string container;
				// The first segment is the container with a rest or dev suffix, so BCrest/ gives
				// the container BC. A segment ending in neither suffix is kept whole.
				if (SegmentAt(segments, 1).EndsWith("rest"))
				{
					container = TrimSuffix(SegmentAt(segments, 1), "rest");
				}
				else
				{
					container = TrimSuffix(SegmentAt(segments, 1), "dev");
				}
				var defaults = new CosmoAlpacaServiceInfo("", "", "default",
					CredentialIdentifier.NewBasic(""));
				string tenant;
				if (optTenant != null)
				{
					tenant = optTenant.Value;
				}
				else
				{
					tenant = "";
				}
				// CosmoAlpaca takes the host, container and tenant from the URL, and its
				// identifier is always the empty Basic identifier.
				serviceInfo = NewCosmoAlpaca(new CosmoAlpacaServiceInfo(uri.Host, container, tenant,
					defaults.identifier));
			}
			else
			{
				// OnPrem takes the host, the first path segment as the instance, and the optional
				// tenant from the URL. The parsed scheme and port go only into the application
				// endpoint; the identifier and the OData and developer settings come from Default.
				var @default = OnPremServiceInfo.Default;
				serviceInfo = NewOnPrem(new OnPremServiceInfo(uri.Host,
					SegmentAt(segments, 1), optTenant,
					@default.identifier, endPoint, @default.oDataServices, @default.developerServices));
			}
			return
				FSharpValueOption<Tuple<ServiceInfo, Credentials>>.NewValueSome(
					new Tuple<ServiceInfo, Credentials>(serviceInfo, credentials));
		}

		/// <summary>
		/// Variant name as a plain string, used as the ServiceType telemetry value.
		/// </summary>
		public string ServiceType
		{
			get
			{
				if (this is CosmoAlpaca)
				{
					return "CosmoAlpaca";
				}
				if (this is OnPrem)
				{
					return "OnPrem";
				}
				return "Cloud";
			}
		}

		/// <summary>
		/// Cloud always reports EntraId; the other variants report the AuthType of their stored
		/// identifier.
		/// </summary>
		public AuthType AuthType
		{
			get
			{
				if (this is CosmoAlpaca cosmoAlpaca)
				{
					return cosmoAlpaca.item.identifier.AuthType;
				}
				if (this is OnPrem onPrem)
				{
					return onPrem.item.identifier.AuthType;
				}
				return AuthType.EntraId;
			}
		}

		/// <summary>
		/// Builds a new dictionary on each call with exactly two entries, ServiceType and AuthType.
		/// For example, a parsed on-prem URL without user info gives OnPrem and Windows.
		/// </summary>
		public Dictionary<string, string> TelemetryArgs
		{
			get
			{
				var dictionary = new Dictionary<string, string>();
				dictionary.Add("ServiceType", ServiceType);
				dictionary.Add("AuthType", AuthType.ToString());
				return dictionary;
			}
		}

		/// <summary>
		/// Delegates to the record's URI-style ToString; anything that is neither CosmoAlpaca nor
		/// OnPrem is cast to Cloud.
		/// </summary>
		public override string ToString()
		{
			if (this is CosmoAlpaca cosmoAlpaca)
			{
				return cosmoAlpaca.item.ToString();
			}
			if (this is OnPrem onPrem)
			{
				return onPrem.item.ToString();
			}
			return ((Cloud)this).item.ToString();
		}

		public bool Equals(ServiceInfo obj)
		{
			if (obj == null || Tag != obj.Tag)
			{
				return false;
			}
			if (this is Cloud cloud)
			{
				return cloud.item.Equals(((Cloud)obj).item);
			}
			if (this is CosmoAlpaca cosmoAlpaca)
			{
				return cosmoAlpaca.item.Equals(((CosmoAlpaca)obj).item);
			}
			return ((OnPrem)this).item.Equals(((OnPrem)obj).item);
		}

		public sealed override bool Equals(object obj)
		{
			var other = obj as ServiceInfo;
			if (other != null)
			{
				return Equals(other);
			}
			return false;
		}

		/// <summary>
		/// Variant wrapper whose record sits in a readonly field. ServiceInfo reads item directly,
		/// and Item exposes it publicly.
		/// </summary>
		[Serializable]
		public class OnPrem : ServiceInfo
		{
			internal readonly OnPremServiceInfo item;

			internal OnPrem(OnPremServiceInfo item)
			{
				this.item = item;
			}

			public OnPremServiceInfo Item
			{
				get
				{
					return item;
				}
			}
		}

		[Serializable]
		public class Cloud : ServiceInfo
		{
			internal readonly CloudServiceInfo item;

			internal Cloud(CloudServiceInfo item)
			{
				this.item = item;
			}

			public CloudServiceInfo Item
			{
				get
				{
					return item;
				}
			}
		}

		[Serializable]
		public class CosmoAlpaca : ServiceInfo
		{
			internal readonly CosmoAlpacaServiceInfo item;

			internal CosmoAlpaca(CosmoAlpacaServiceInfo item)
			{
				this.item = item;
			}

			public CosmoAlpacaServiceInfo Item
			{
				get
				{
					return item;
				}
			}
		}
	}

	/// <summary>
	/// F# function object for SeqModule.Filter in makeUrl; it keeps strings that are neither null
	/// nor empty. The one Instance is shared.
	/// </summary>
	[Serializable]
	internal sealed class IsNonEmpty : FSharpFunc<string, bool>
	{
		internal IsNonEmpty()
		{
		}

		public override bool Invoke(string s)
		{
			return !string.IsNullOrEmpty(s);
		}

		internal static readonly IsNonEmpty Instance = new IsNonEmpty();
	}

	/// <summary>
	/// Identity over options, which lets SeqModule.Choose in makeUrl keep the values of Some
	/// entries and drop None.
	/// </summary>
	[Serializable]
	internal sealed class Identity : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
	{
		internal Identity()
		{
		}

		public override FSharpOption<string> Invoke(FSharpOption<string> x)
		{
			return x;
		}

		internal static readonly Identity Instance = new Identity();
	}

	/// <summary>
	/// Returns the unescaped value of a key/value pair whose key equals name once both are
	/// lowercased, or None (null) otherwise. TryQueryParameter uses it through ArrayModule.TryPick.
	/// ToLower follows the current culture.
	/// </summary>
	[Serializable]
	internal sealed class QueryValueMatcher : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
	{
		public string name;

		internal QueryValueMatcher(string name)
		{
			this.name = name;
		}

		public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
		{
			var key = tupledArg.Item1;
			var value = tupledArg.Item2;
			if (string.Equals(key.ToLower(), name.ToLower()))
			{
				return FSharpOption<string>.Some(Uri.UnescapeDataString(value));
			}
			return null;
		}
	}

	/// <summary>
	/// Filter used by TryQueryParameter so that pieces without '=' never reach the key/value split,
	/// where indexing the second part needs at least one '='.
	/// </summary>
	[Serializable]
	internal sealed class ContainsEquals : FSharpFunc<string, bool>
	{
		internal ContainsEquals()
		{
		}

		public override bool Invoke(string segment)
		{
			return segment.Contains("=");
		}

		internal static readonly ContainsEquals Instance = new ContainsEquals();
	}
}
