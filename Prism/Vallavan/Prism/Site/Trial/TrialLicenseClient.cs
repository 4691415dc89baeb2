/*
 * Sends a trial-license request to the site's trial-create endpoint and turns the JSON reply into
 * one of three outcomes: Ok, LicenseExists, or Failed with a message. requestAsync builds a lazy
 * F# async chain out of small function objects. A trace span is opened and disposed around the
 * work, and the ambient cancellation token is fetched. The options are then turned into a Request,
 * serialized and posted, the body is read as a string, and the rejectReason number in it is mapped
 * to a Response. Any exception raised along that chain is caught once near the top, recorded on
 * the span and logged, and becomes a Failed response. Nothing runs until the returned async is
 * started, and each start repeats the whole chain.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using App.Serialization;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;
using Vallavan.Basis;
using Vallavan.Basis.Crypto;

namespace Vallavan.Prism.Site.Trial;

/// <summary>
/// Static holder for the client. requestAsync is the entry point, and each nested function class
/// captures the logger, span, token or data it needs from the step before it.
/// </summary>
[RequireQualifiedAccess]
public static class TrialLicenseClient
{
    /// <summary>
    /// Used as the first argument of every log template here and as the label passed to
    /// CreateHttpClient, so log lines and the HTTP client share one name.
    /// </summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal const string descriptor = "TrialLicenseClient";

    /// <summary>
    /// Tracing source whose Info call opens the span that wraps each request.
    /// </summary>
    internal static ATrace trace => TrialLicenseLogging.Log;

    /// <summary>
    /// Compares the last five Request fields in declaration order: HowDidYouLearn, ProductType,
    /// Version, MachineCode, MachineCode2. The first non-zero result decides. Strings are compared
    /// ordinally by UTF-16 code unit, so "a" sorts after "B". CompareOrdinal ranks a null string
    /// before any non-null one, so the fields need no null checks, but both Request arguments must
    /// be non-null.
    /// </summary>
    internal static int CompareRequestTail(Request request, Request other)
    {
        int num = string.CompareOrdinal(request.howDidYouLearnValue, other.howDidYouLearnValue);
        if (num != 0) return num;

        int left = request.productTypeValue;
        int right = other.productTypeValue;
        // Yields -1, 0 or 1 without subtracting, so extreme values cannot overflow. For left 1 and
        // right 3 it is 0 - 1 = -1. For int.MinValue against 1 it is still -1, where a plain
        // subtraction would wrap to a positive number.
        int num2 = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (num2 != 0) return num2;

        int num3 = string.CompareOrdinal(request.versionValue, other.versionValue);
        if (num3 != 0) return num3;

        int num4 = string.CompareOrdinal(request.machineCodeValue, other.machineCodeValue);
        if (num4 != 0) return num4;

        return string.CompareOrdinal(request.machineCode2Value, other.machineCode2Value);
    }

    /// <summary>
    /// Orders two Requests field by field: Name, Email, Company and Phone here, then the tail
    /// helper for the rest, stopping at the first difference. A null other sorts before any
    /// Request, so the result is 1. The receiver must be non-null because its fields are read
    /// directly.
    /// </summary>
    internal static int CompareRequests(Request request, Request other)
    {
        // Null check on the argument only; the receiver is always a live instance when called from
        // CompareTo.
        if (other != null)
        {
            int num = string.CompareOrdinal(request.nameValue, other.nameValue);
            if (num != 0) return num;

            int num2 = string.CompareOrdinal(request.emailValue, other.emailValue);
            if (num2 != 0) return num2;

            int num3 = string.CompareOrdinal(request.companyValue, other.companyValue);
            if (num3 != 0) return num3;

            int num4 = string.CompareOrdinal(request.phoneValue, other.phoneValue);
            if (num4 != 0) return num4;

            return CompareRequestTail(request, other);
        }

        return 1;
    }

    /// <summary>
    /// Same field order and tie rules as CompareRequestTail, used by the IComparer overload of
    /// CompareTo. The comparer is never consulted, so ordering stays ordinal whatever comparer a
    /// caller passes.
    /// </summary>
    internal static int CompareRequestTailOrdinal(Request request, Request objTemp)
    {
        int num = string.CompareOrdinal(request.howDidYouLearnValue, objTemp.howDidYouLearnValue);
        if (num != 0) return num;

        int left = request.productTypeValue;
        int right = objTemp.productTypeValue;
        int num2 = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (num2 != 0) return num2;

        int num3 = string.CompareOrdinal(request.versionValue, objTemp.versionValue);
        if (num3 != 0) return num3;

        int num4 = string.CompareOrdinal(request.machineCodeValue, objTemp.machineCodeValue);
        if (num4 != 0) return num4;

        return string.CompareOrdinal(request.machineCode2Value, objTemp.machineCode2Value);
    }

    /// <summary>
    /// In its only caller, obj and objTemp are the same reference: obj is tested for null and
    /// objTemp's fields are read. The result is 1 when obj is null, otherwise the same ordering as
    /// CompareRequests.
    /// </summary>
    internal static int CompareRequestWithObject(Request request, object obj, Request objTemp)
    {
        if ((Request)obj != null)
        {
            int num = string.CompareOrdinal(request.nameValue, objTemp.nameValue);
            if (num != 0) return num;

            int num2 = string.CompareOrdinal(request.emailValue, objTemp.emailValue);
            if (num2 != 0) return num2;

            int num3 = string.CompareOrdinal(request.companyValue, objTemp.companyValue);
            if (num3 != 0) return num3;

            int num4 = string.CompareOrdinal(request.phoneValue, objTemp.phoneValue);
            if (num4 != 0) return num4;

            return CompareRequestTailOrdinal(request, objTemp);
        }

        return 1;
    }

    /// <summary>
    /// Folds each field into a running hash, from MachineCode2 back to Name, the reverse of
    /// declaration order. Each step adds a fixed constant, the field's hash (0 for null), and the
    /// previous value shifted left by 6 plus shifted right by 2. The first step, from num 0, gives
    /// -1640531527 plus the MachineCode2 hash. Overflow wraps silently in the default unchecked
    /// context. String hashes are randomized per process in .NET, so results must not be persisted
    /// or compared across processes.
    /// </summary>
    internal static int HashRequest(Request request)
    {
        int num = 0;
        num = -1640531527 + ((request.machineCode2Value?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((request.machineCodeValue?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((request.versionValue?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        // ProductType is an int and enters the hash as its own value, with no GetHashCode call.
        num = -1640531527 + (request.productTypeValue + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((request.howDidYouLearnValue?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((request.phoneValue?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((request.companyValue?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((request.emailValue?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((request.nameValue?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Field-by-field ordinal equality in which two nulls count as equal. Both arguments must be
    /// non-null; Equals(Request, IEqualityComparer) checks its argument before calling.
    /// </summary>
    internal static bool RequestFieldsEqual(Request request, Request other)
    {
        return string.Equals(request.nameValue, other.nameValue)
            && string.Equals(request.emailValue, other.emailValue)
            && string.Equals(request.companyValue, other.companyValue)
            && string.Equals(request.phoneValue, other.phoneValue)
            && string.Equals(request.howDidYouLearnValue, other.howDidYouLearnValue)
            && request.productTypeValue == other.productTypeValue
            && string.Equals(request.versionValue, other.versionValue)
            && string.Equals(request.machineCodeValue, other.machineCodeValue)
            && string.Equals(request.machineCode2Value, other.machineCode2Value);
    }

    /// <summary>
    /// Same comparison as RequestFieldsEqual, but returns false for a null other, so
    /// Equals(Request) can pass its argument straight through.
    /// </summary>
    internal static bool RequestEquals(Request request, Request other)
    {
        if (other != null)
        {
            return string.Equals(request.nameValue, other.nameValue)
                && string.Equals(request.emailValue, other.emailValue)
                && string.Equals(request.companyValue, other.companyValue)
                && string.Equals(request.phoneValue, other.phoneValue)
                && string.Equals(request.howDidYouLearnValue, other.howDidYouLearnValue)
                && request.productTypeValue == other.productTypeValue
                && string.Equals(request.versionValue, other.versionValue)
                && string.Equals(request.machineCodeValue, other.machineCodeValue)
                && string.Equals(request.machineCode2Value, other.machineCode2Value);
        }

        return false;
    }

    /// <summary>
    /// Turns a failure into a result rather than a throw. The exception is recorded on the span and
    /// logged with its message, then wrapped as Failed with "exception: " prefixed to the message.
    /// A message "Connection refused" becomes "exception: Connection refused". The returned async
    /// completes at once with that value. HandleRequestException calls this for each exception
    /// raised inside the request chain.
    /// </summary>
    internal static FSharpAsync<Response> FailWithException(ILogger logger, Activity requestSpan, Exception ex)
    {
        requestSpan.RecordException(ex);
        logger.Error(ex, "{Descriptor:l} failed creating trial license: {Message}", descriptor, ex.Message);
        Response response = Response.NewFailed("exception: " + ex.Message);
        return AsyncPrimitives.MakeAsync<Response>(new ReturnValue(response));
    }

    /// <summary>
    /// Immutable payload posted to the trial endpoint, with value semantics. Two instances with the
    /// same nine field values are equal, hash alike and compare as 0. Fields are set only by the
    /// constructor. The JsonPropertyName attributes pin the wire names to PascalCase even though
    /// the serializer uses Web defaults, whose naming policy would otherwise write camelCase.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Request
        : IEquatable<Request>
        , IStructuralEquatable
        , IComparable<Request>
        , IComparable
        , IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string nameValue;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        [JsonPropertyName("Name")]
        public string Name => nameValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string emailValue;
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        [JsonPropertyName("Email")]
        public string Email => emailValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string companyValue;
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        [JsonPropertyName("Company")]
        public string Company => companyValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string phoneValue;
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        [JsonPropertyName("Phone")]
        public string Phone => phoneValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string howDidYouLearnValue;
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        [JsonPropertyName("HowDidYouLearn")]
        public string HowDidYouLearn => howDidYouLearnValue;

        /// <summary>
        /// Stored as given; BuildLicenseRequest always passes 1.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int productTypeValue;
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        [JsonPropertyName("ProductType")]
        public int ProductType => productTypeValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string versionValue;
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        [JsonPropertyName("Version")]
        public string Version => versionValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string machineCodeValue;
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        [JsonPropertyName("MachineCode")]
        public string MachineCode => machineCodeValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string machineCode2Value;
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        [JsonPropertyName("MachineCode2")]
        public string MachineCode2 => machineCode2Value;

        /// <summary>
        /// Copies all nine arguments unchanged. Nulls are accepted and flow through comparison,
        /// hashing and JSON as nulls.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Request))]
        public Request(string name, string email, string company, string phone, string howDidYouLearn, int productType, string version, string machineCode, string machineCode2)
        {
            nameValue = name;
            emailValue = email;
            companyValue = company;
            phoneValue = phone;
            howDidYouLearnValue = howDidYouLearn;
            productTypeValue = productType;
            versionValue = version;
            machineCodeValue = machineCode;
            machineCode2Value = machineCode2;
        }

        public override string ToString()
        {
            // Formats the record with the F# "%+A" structured printer, which lists each property
            // by name. The output therefore includes personal fields such as Email and Phone.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Request, string>, Unit, string, string, Request>("%+A")).Invoke(this);
        }

        public int CompareTo(Request obj)
        {
            return CompareRequests(this, obj);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for a non-Request argument; null passes through
            // and yields 1.
            return CompareTo((Request)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // Any non-Request obj fails here before a field is read.
            Request objTemp = (Request)obj;
            return CompareRequestWithObject(this, obj, objTemp);
        }

        /// <summary>
        /// The comparer argument is ignored. Hashing always uses each field's default string hash,
        /// which matches the ordinal equality used by Equals.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return HashRequest(this);
        }

        public sealed override int GetHashCode()
        {
            // Passes the generic comparer only to satisfy the signature; the overload ignores it,
            // so both hash methods return the same value.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false for null and otherwise compares all nine fields; the comparer is not used.
        /// </summary>
        public bool Equals(Request obj, IEqualityComparer comp)
        {
            if (obj != null)
            {
                return RequestFieldsEqual(this, obj);
            }

            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Uses as, so a null or non-Request argument yields false instead of an exception.
            Request other = obj as Request;
            if (other != null)
            {
                return Equals(other, comp);
            }

            return false;
        }

        public bool Equals(Request obj)
        {
            return RequestEquals(this, obj);
        }

        public sealed override bool Equals(object obj)
        {
            // Same pattern as the comparer overload: only another Request can be equal, and then
            // all nine fields decide.
            Request other = obj as Request;
            if (other != null)
            {
                return Equals(other);
            }

            return false;
        }
    }

    /// <summary>
    /// Closed set of outcomes tagged Ok 0, LicenseExists 1 and Failed 2. Ok and LicenseExists carry
    /// no data and each exists as one shared instance, while Failed carries a message and is
    /// allocated per call. The constructor is internal, so the nested classes are the only cases.
    /// Callers test with IsOk, IsLicenseExists, IsFailed or Tag, and read msg after casting to
    /// Failed.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [RequireQualifiedAccess]
    public abstract class Response
        : IEquatable<Response>
        , IStructuralEquatable
        , IComparable<Response>
        , IComparable
        , IStructuralComparable
    {
        /// <summary>
        /// Shared instance returned by every read of Ok, so two Ok values are also the same
        /// reference.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Response _unique_Ok = new _Ok();

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Response))]
        [DebuggerNonUserCode]
        internal Response() { }

        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(OkDebugView))]
        internal class _Ok : Response
        {
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Response))]
            [DebuggerNonUserCode]
            internal _Ok() { }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Response Ok
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get { return _unique_Ok; }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOk
        {
            [DebuggerNonUserCode]
            get { return this is _Ok; }
        }

        /// <summary>
        /// Shared instance returned by every read of LicenseExists.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Response _unique_LicenseExists = new _LicenseExists();

        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(LicenseExistsDebugView))]
        internal class _LicenseExists : Response
        {
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Response))]
            [DebuggerNonUserCode]
            internal _LicenseExists() { }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Response LicenseExists
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get { return _unique_LicenseExists; }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsLicenseExists
        {
            [DebuggerNonUserCode]
            get { return this is _LicenseExists; }
        }

        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(FailedDebugView))]
        public class Failed : Response
        {
            /// <summary>
            /// Message set once by the constructor; ParseResponse and FailWithException are the
            /// producers shown here.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _msg;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Response))]
            [DebuggerNonUserCode]
            internal Failed(string _msg) { this._msg = _msg; }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public string msg
            {
                [DebuggerNonUserCode]
                get { return _msg; }
            }
        }

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static Response NewFailed(string _msg) => new Failed(_msg);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFailed
        {
            [DebuggerNonUserCode]
            get { return this is Failed; }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            // Derives the tag from the runtime type, testing Failed first. Anything that is
            // neither Failed nor LicenseExists reports 0, the Ok case.
            [DebuggerNonUserCode]
            get { return this is Failed ? 2 : this is _LicenseExists ? 1 : 0; }
        }

        [SpecialName]
        internal class OkDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal _Ok _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Response))]
            [DebuggerNonUserCode]
            public OkDebugView(_Ok obj) { _obj = obj; }
        }

        [SpecialName]
        internal class LicenseExistsDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal _LicenseExists _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Response))]
            [DebuggerNonUserCode]
            public LicenseExistsDebugView(_LicenseExists obj) { _obj = obj; }
        }

        [SpecialName]
        internal class FailedDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Failed _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Response))]
            [DebuggerNonUserCode]
            public FailedDebugView(Failed obj) { _obj = obj; }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public string msg
            {
                [DebuggerNonUserCode]
                get { return _obj._msg; }
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Backs the DebuggerDisplay attributes on the cases, printing the case name and its
            // message with the F# structured formatter.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Response, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Response, string>, Unit, string, string, Response>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag first, so every Ok sorts before every LicenseExists, which sorts before
        /// every Failed. Ok against Failed returns 0 - 2 = -2, not -1. Two Failed values compare
        /// their messages ordinally. Two Oks, or two LicenseExists, return 0. A null argument sorts
        /// first, giving 1.
        /// </summary>
        public int CompareTo(Response obj)
        {
            if (obj != null)
            {
                int num = Tag;
                int num2 = obj.Tag;
                if (num == num2)
                {
                    if (this is Failed _Failed)
                    {
                        // This cast cannot fail: equal tags with this being Failed mean obj is
                        // Failed too.
                        Failed _Failed2 = (Failed)obj;
                        return string.CompareOrdinal(_Failed._msg, _Failed2._msg);
                    }

                    return 0;
                }

                return num - num2;
            }

            return 1;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Response)obj);
        }

        /// <summary>
        /// Same ordering as CompareTo(Response). The comparer is not consulted, and a non-Response
        /// obj throws InvalidCastException at the cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Response objTemp = (Response)obj;

            if (objTemp != null)
            {
                int num = Tag;
                int num2 = objTemp.Tag;

                if (num == num2)
                {
                    if (this is Failed _Failed)
                    {
                        Failed _Failed2 = (Failed)objTemp;
                        return string.CompareOrdinal(_Failed._msg, _Failed2._msg);
                    }

                    return 0;
                }

                return num - num2;
            }

            return 1;
        }

        /// <summary>
        /// Non-Failed cases hash to their tag: 0 for Ok, 1 for LicenseExists. Failed combines the
        /// constant, its message hash and the tag 2 shifted. Since 2 &lt;&lt; 6 is 128 and 2
        /// &gt;&gt; 2 is 0, the result is -1640531527 + msgHash + 128. A null message therefore
        /// gives -1640531399. Overflow wraps.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is Failed _failed)
            {
                int num0 = 2;
                int num = -1640531527;
                int msgHash = _failed._msg == null ? 0 : _failed._msg.GetHashCode();

                return num + (msgHash + ((num0 << 6) + (num0 >> 2)));
            }

            return Tag;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equal only when the tags match. For Failed the messages must also be ordinally equal,
        /// with two null messages counting as equal. The comparer is not used.
        /// </summary>
        public bool Equals(Response obj, IEqualityComparer comp)
        {
            if (obj != null)
            {
                int num = Tag;
                int num2 = obj.Tag;

                if (num == num2)
                {
                    if (this is Failed _failed)
                    {
                        Failed _failed2 = (Failed)obj;
                        return string.Equals(_failed._msg, _failed2._msg);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            Response other = obj as Response;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Same rule as the comparer overload; Equals(object) and IEquatable consumers reach this
        /// one.
        /// </summary>
        public bool Equals(Response obj)
        {
            if (obj != null)
            {
                int num = Tag;
                int num2 = obj.Tag;

                if (num == num2)
                {
                    if (this is Failed _failed)
                    {
                        Failed _failed2 = (Failed)obj;
                        return string.Equals(_failed._msg, _failed2._msg);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        public sealed override bool Equals(object obj)
        {
            Response other = obj as Response;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Continuation that completes an async immediately with the stored Response. ParseResponse
    /// uses it to hand back its mapped result.
    /// </summary>
    internal sealed class ReturnResponse : FSharpFunc<AsyncActivation<Response>, AsyncReturn>
    {
        public Response result;

        [DebuggerNonUserCode]
        internal ReturnResponse(Response result)
        {
            this.result = result;
        }

        public override AsyncReturn Invoke(AsyncActivation<Response> ctxt)
        {
            return AsyncActivation<Response>.Success(ctxt, result);
        }
    }

    /// <summary>
    /// Final step of the chain: scans the response body token by token and maps the rejectReason
    /// number to a Response. It captures the logger and span passed down from ReadResponseContent.
    /// </summary>
    internal sealed class ParseResponse : FSharpFunc<string, FSharpAsync<Response>>
    {
        public ILogger logger;

        public Activity requestSpan;

        [DebuggerNonUserCode]
        internal ParseResponse(ILogger logger, Activity requestSpan)
        {
            this.logger = logger;
            this.requestSpan = requestSpan;
        }

        public override FSharpAsync<Response> Invoke(string stringResponse)
        {
            // Default reader options: comments and trailing commas are errors, and the default
            // maximum depth applies.
            var opt = default(JsonReaderOptions);

            // Holds the most recent property name at any nesting depth, so a rejectReason inside a
            // nested object counts as much as a top-level one.
            FSharpValueOption<string> lastPropertyName = FSharpValueOption<string>.ValueNone;
            FSharpValueOption<int> reasonCode = FSharpValueOption<int>.ValueNone;
            try
            {
                // Utf8JsonReader reads bytes, so the whole body is re-encoded to UTF-8 first and
                // held in memory alongside the string.
                byte[] bytes = Encoding.UTF8.GetBytes(stringResponse);
                Utf8JsonReader reader = new Utf8JsonReader(new ReadOnlySpan<byte>(bytes), opt);
                while (reader.Read())
                {
                    // Logs only the token type at Debug level, never the token's value.
                    logger.Debug("{Descriptor:l} reading next response token {token}", descriptor, reader.TokenType);
                    switch (reader.TokenType)
                    {
                        case JsonTokenType.PropertyName:
                            lastPropertyName = FSharpValueOption<string>.NewValueSome(reader.GetString());

                            break;

                        case JsonTokenType.Number:
                            // A number counts only while the last property name seen is exactly
                            // "rejectReason", case-sensitive. If the name occurs more than once,
                            // the last number wins, because the loop keeps reading to the end.
                            // GetInt32 throws for values that are not whole ints, such as 2.5, and
                            // control lands in the catch below.
                            if (lastPropertyName.IsValueSome
                                && "rejectReason".Equals(lastPropertyName.Item))
                                reasonCode = FSharpValueOption<int>.NewValueSome(reader.GetInt32());
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON, an unparseable rejectReason or an encoding error arrives here.
                // The raw body is logged only outside potential end-user environments, and in both
                // cases the exception continues upward.
                if (!PrismEnv.IsPotentialEndUserEnvironment)
                {
                    //this prints the stringResponse which we don't want for x-platform telemetry anymore.
                    logger.Error(ex, "{Descriptor:l} failed reading response:\n{HttpResponse}", descriptor, stringResponse);
                }

                // Rethrows with the original stack trace kept. The TryWith set up by
                // TraceLicenseRequest catches it and turns it into a Failed response starting with
                // "exception: ".
                ExceptionDispatchInfo.Capture(ex).Throw();
            }

            Response result;
            // The outcome depends only on rejectReason. The HTTP status code is never read, so a
            // body from an error status is parsed the same way. The code is also tagged on the
            // span. Mapping: 0 gives Ok and 2 gives LicenseExists. 1, 3 and 4 become Failed with
            // fixed texts. Any other value, such as 7, becomes Failed naming that value and adds
            // an error tag to the span.
            if (reasonCode.IsValueSome)
            {
                int value = reasonCode.Item;
                requestSpan?.SetTag("response.reason.code", value);
                switch (value)
                {
                    case 0:
                        result = Response.Ok;
                        break;

                    case 1:
                        result = Response.NewFailed("unknown error");
                        break;

                    case 2:
                        result = Response.LicenseExists;
                        break;

                    case 3:
                        result = Response.NewFailed("product not found");
                        break;

                    case 4:
                        result = Response.NewFailed("server error");
                        break;

                    default:
                        requestSpan?.SetTag("response.reason.error", "UnknownReasonCode");
                        result = Response.NewFailed($"unkown reason (reasonCode={value})");
                        break;
                }
            }
            else
            {
                // Reached for an object without rejectReason, or one whose rejectReason holds a
                // string or other non-number token.
                result = Response.NewFailed("no rejectReason in response");
            }

            return AsyncPrimitives.MakeAsync<Response>(new ReturnResponse(result));
        }
    }

    /// <summary>
    /// Runs the body-read async, then passes the resulting string to the parser. If the read
    /// throws, the binder is skipped and the exception goes up to the TryWith.
    /// </summary>
    internal sealed class BindResponseString : FSharpFunc<AsyncActivation<Response>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<string> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpAsync<Response>> binder;

        [DebuggerNonUserCode]
        internal BindResponseString(FSharpAsync<string> computation, FSharpFunc<string, FSharpAsync<Response>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Response> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Middle step: reads the HTTP response content as a string, using the same cancellation token
    /// as the POST, and hands the string to ParseResponse.
    /// </summary>
    internal sealed class ReadResponseContent : FSharpFunc<HttpResponseMessage, FSharpAsync<Response>>
    {
        public ILogger logger;

        public Activity requestSpan;

        public CancellationToken cancellationToken;

        [DebuggerNonUserCode]
        internal ReadResponseContent(ILogger logger, Activity requestSpan, CancellationToken cancellationToken)
        {
            this.logger = logger;
            this.requestSpan = requestSpan;
            this.cancellationToken = cancellationToken;
        }

        public override FSharpAsync<Response> Invoke(HttpResponseMessage httpResponse)
        {
            FSharpAsync<string> computation = FSharpAsync.AwaitTask(httpResponse.Content.ReadAsStringAsync(cancellationToken));
            FSharpFunc<string, FSharpAsync<Response>> binder = new ParseResponse(logger, requestSpan);
            return AsyncPrimitives.MakeAsync<Response>(new BindResponseString(computation, binder));
        }
    }

    /// <summary>
    /// Waits for the POST to complete, then passes the HttpResponseMessage to ReadResponseContent.
    /// </summary>
    internal sealed class BindHttpResponse : FSharpFunc<AsyncActivation<Response>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<HttpResponseMessage> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<HttpResponseMessage, FSharpAsync<Response>> binder;

        [DebuggerNonUserCode]
        internal BindHttpResponse(FSharpAsync<HttpResponseMessage> computation, FSharpFunc<HttpResponseMessage, FSharpAsync<Response>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Response> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Sends the serialized JSON to the site's LicenseTrialCreate address. It runs with the client
    /// supplied by Using in BuildLicenseRequest, so that client is disposed once this async ends.
    /// </summary>
    internal sealed class PostLicenseRequest : FSharpFunc<HttpClient, FSharpAsync<Response>>
    {
        public ILogger logger;

        public Activity requestSpan;

        public CancellationToken cancellationToken;

        public string requestContent;

        [DebuggerNonUserCode]
        internal PostLicenseRequest(ILogger logger, Activity requestSpan, CancellationToken cancellationToken, string requestContent)
        {
            this.logger = logger;
            this.requestSpan = requestSpan;
            this.cancellationToken = cancellationToken;
            this.requestContent = requestContent;
        }

        public override FSharpAsync<Response> Invoke(HttpClient http)
        {
            // Adds Accept: application/json to the client's default headers, so it applies to
            // everything this client sends.
            http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var contentJson = new StringContent(requestContent, Encoding.UTF8, "application/json");

            // The token is the one fetched from the running async, so cancelling the caller's
            // async also cancels the POST.
            FSharpAsync<HttpResponseMessage> computation = FSharpAsync.AwaitTask(http.PostAsync(VallavanSite.Current.LicenseTrialCreate, contentJson, cancellationToken));
            FSharpFunc<HttpResponseMessage, FSharpAsync<Response>> binder = new ReadResponseContent(logger, requestSpan, cancellationToken);
            return AsyncPrimitives.MakeAsync<Response>(new BindHttpResponse(computation, binder));
        }
    }

    /// <summary>
    /// Turns TrialLicenseOptions into a Request, tags the span, serializes the request and opens
    /// the HTTP client for the post. It runs only once the chain has started and the ambient
    /// cancellation token is known, so that token reaches the POST and the body read.
    /// </summary>
    internal sealed class BuildLicenseRequest : FSharpFunc<CancellationToken, FSharpAsync<Response>>
    {
        public TrialLicenseOptions input;

        public ILogger logger;

        public Activity requestSpan;

        [DebuggerNonUserCode]
        internal BuildLicenseRequest(TrialLicenseOptions input, ILogger logger, Activity requestSpan)
        {
            this.input = input;
            this.logger = logger;
            this.requestSpan = requestSpan;
        }

        public override FSharpAsync<Response> Invoke(CancellationToken cancellationToken)
        {
            // ProductType is fixed at 1. The second machine code does not come from input: it is
            // PrismEnv.CustomMachineCode passed through Pseudonymizer.transformFull.
            var request = new Request(input.name, input.email, input.company, input.phone, input.howDidYouLearn, 1,
            input.version,
            input.machineCode, Pseudonymizer.transformFull(PrismEnv.CustomMachineCode)
            );

            // Without a span, the null-conditional skips every SetTag. With one, the span carries
            // the user's name, company, email and phone as given.
            _ = requestSpan?
                .SetTag("user.name", request.nameValue)
                .SetTag("user.company", request.companyValue)
                .SetTag("user.email", request.emailValue)
                .SetTag("user.phone", request.phoneValue)
                .SetTag("user.how_did_you_learn", request.howDidYouLearnValue)
                .SetTag("prism.version", request.versionValue)
                .SetTag("machinecode", request.machineCodeValue)
                .SetTag("machinecode2", request.machineCode2Value)
                ;

            // Web defaults would write camelCase, but the JsonPropertyName attributes on Request
            // keep the names "Name", "Email" and so on.
            var writeOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
            {
                WriteIndented = true // For nice log formatting. The size impoact is irrelevant.
            };

            // Serializes to UTF-8 bytes and decodes back to a string, because StringContent and
            // the span tag both take strings. The full body, personal fields included, is stored
            // on the span.
            var requestContent = Encoding.UTF8.GetString(JsonSerializer.SerializeToUtf8Bytes(request, writeOptions));

            _ = requestSpan?.SetTag("request.content.json", requestContent);

            // Using disposes the client once the post async ends, whether it returns a value or
            // throws.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(VallavanSite.Current.CreateHttpClient(descriptor), new PostLicenseRequest(logger, requestSpan, cancellationToken,
                    requestContent))
            ;
        }
    }

    /// <summary>
    /// Feeds the ambient cancellation token of the running async into BuildLicenseRequest.
    /// </summary>
    internal sealed class BindCancellationToken : FSharpFunc<AsyncActivation<Response>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<CancellationToken> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<CancellationToken, FSharpAsync<Response>> binder;

        [DebuggerNonUserCode]
        internal BindCancellationToken(FSharpAsync<CancellationToken> computation, FSharpFunc<CancellationToken, FSharpAsync<Response>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<Response> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Delayed body that runs inside the TryWith. Fetching the token and every later step happen
    /// only when the async starts, so exceptions from building, serializing or creating the client
    /// are caught as well.
    /// </summary>
    internal sealed class DelayLicenseRequest : FSharpFunc<Unit, FSharpAsync<Response>>
    {
        public TrialLicenseOptions input;

        public ILogger logger;

        public Activity requestSpan;

        [DebuggerNonUserCode]
        internal DelayLicenseRequest(TrialLicenseOptions input, ILogger logger, Activity requestSpan)
        {
            this.input = input;
            this.logger = logger;
            this.requestSpan = requestSpan;
        }

        public override FSharpAsync<Response> Invoke(Unit unitVar)
        {
            FSharpAsync<CancellationToken> computation = FSharpAsync.CancellationToken;
            FSharpFunc<CancellationToken, FSharpAsync<Response>> binder = new BuildLicenseRequest(input, logger, requestSpan);
            return AsyncPrimitives.MakeAsync<Response>(new BindCancellationToken(computation, binder));
        }
    }

    /// <summary>
    /// Continuation that completes at once with its stored value; FailWithException uses it to
    /// deliver a Failed response.
    /// </summary>
    internal sealed class ReturnValue : FSharpFunc<AsyncActivation<Response>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Response value;

        [DebuggerNonUserCode]
        internal ReturnValue(Response value)
        {
            this.value = value;
        }

        public override AsyncReturn Invoke(AsyncActivation<Response> ctxt)
        {
            return AsyncActivation<Response>.Success(ctxt, value);
        }
    }

    /// <summary>
    /// Handler for the TryWith. It returns Some for every exception it receives, so each one is
    /// replaced by a Failed response instead of being rethrown.
    /// </summary>
    internal sealed class HandleRequestException : FSharpFunc<Exception, FSharpOption<FSharpAsync<Response>>>
    {
        public ILogger logger;

        public Activity requestSpan;

        [DebuggerNonUserCode]
        internal HandleRequestException(ILogger logger, Activity requestSpan)
        {
            this.logger = logger;
            this.requestSpan = requestSpan;
        }

        public override FSharpOption<FSharpAsync<Response>> Invoke(Exception ex)
        {
            return FSharpOption<FSharpAsync<Response>>.Some(FailWithException(logger, requestSpan,
                    ex));
        }
    }

    /// <summary>
    /// Runs the delayed request under TryWith, so exceptions raised in any later step reach
    /// HandleRequestException.
    /// </summary>
    internal sealed class TryWithLogging : FSharpFunc<AsyncActivation<Response>, AsyncReturn>
    {
        public ILogger logger;

        public Activity requestSpan;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Response> computation;

        [DebuggerNonUserCode]
        internal TryWithLogging(ILogger logger, Activity requestSpan, FSharpAsync<Response> computation)
        {
            this.logger = logger;
            this.requestSpan = requestSpan;
            this.computation = computation;
        }

        public override AsyncReturn Invoke(AsyncActivation<Response> ctxt)
        {
            return AsyncPrimitives.TryWith(ctxt, computation, new HandleRequestException(logger, requestSpan));
        }
    }

    /// <summary>
    /// Receives the span opened by RequestLicenseWorkflow and builds the guarded request chain
    /// around it. That span is shared by all later steps for tags and error recording.
    /// </summary>
    internal sealed class TraceLicenseRequest : FSharpFunc<Activity, FSharpAsync<Response>>
    {
        public TrialLicenseOptions input;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal TraceLicenseRequest(TrialLicenseOptions input, ILogger logger)
        {
            this.input = input;
            this.logger = logger;
        }

        public override FSharpAsync<Response> Invoke(Activity requestSpan)
        {
            FSharpAsync<Response> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new DelayLicenseRequest(input, logger, requestSpan));
            return AsyncPrimitives.MakeAsync<Response>(new TryWithLogging(logger, requestSpan, computation));
        }
    }

    /// <summary>
    /// Started through Delay in requestAsync. It opens the trace span with Using, so the span is
    /// disposed after the chain completes and after any exception has been recorded on it.
    /// </summary>
    internal sealed class RequestLicenseWorkflow : FSharpFunc<Unit, FSharpAsync<Response>>
    {
        public TrialLicenseOptions input;

        public ILogger logger;

        [DebuggerNonUserCode]
        internal RequestLicenseWorkflow(TrialLicenseOptions input, ILogger logger)
        {
            this.input = input;
            this.logger = logger;
        }

        public override FSharpAsync<Response> Invoke(Unit unitVar)
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Using(trace.Info("requestAsync"), new TraceLicenseRequest(input, logger));
        }
    }

    /// <summary>
    /// Public entry point. It returns a cold async: no span, HTTP client or network call exists
    /// until the async is run, and each run repeats the whole request. Exceptions raised inside the
    /// chain come back as Response.Failed values.
    /// </summary>
    public static FSharpAsync<Response> requestAsync(TrialLicenseOptions input, ILogger logger)
    {
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new RequestLicenseWorkflow(input, logger));
    }
}
