/*
 * Checks whether a Business Central service accepts a set of credentials by sending one GET to its
 * companies address. The outcome becomes either the credentials or a ServiceError tagged with the
 * endpoint. Context carries the logger, and AuthenticateAsync and AuthenticateEntraIdAsync are F#
 * async wrappers whose bodies run that check; the Entra ID one first wraps its account as
 * Credentials. ServiceError is a closed union whose cases hold the failure's text or HTTP status.
 * ResultReturn completes an F# async activation with a result already in hand.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Serilog;

namespace Vallavan.Prism.BcService;

// The part of BcServiceClient that its surviving closures call: the errors a service call ends in,
// the client context with its API access check, and the two sign-in functions the closures are the body of.
public static partial class BcServiceClient
{
    /// <summary>
    /// Prefix that marks this client's log lines, as in the GET line logged before each check.
    /// </summary>
    internal const string descriptor = "[BC]";

    /// Why a call to a Business Central service failed (F# union).
    [Serializable]
    public abstract class ServiceError
    {
        /// <summary>
        /// The internal constructor limits the cases to the nested classes below.
        /// </summary>
        internal ServiceError() { }
        public static ServiceError NewTimeout(string item) => new Timeout(item);
        /// <summary>
        /// Keeps the status and the text passed with it; the check fills that text from the
        /// response's ReasonPhrase.
        /// </summary>
        public static ServiceError NewHttpError(HttpStatusCode status, string prase) => new HttpError(status, prase);
        public static ServiceError NewNotFound(string item) => new NotFound(item);
        public static ServiceError NewConnectionError(string item) => new ConnectionError(item);
        public static ServiceError NewAuthenticationError(string item) => new AuthenticationError(item);
        public bool IsTimeout => this is Timeout;
        public bool IsHttpError => this is HttpError;
        public bool IsNotFound => this is NotFound;
        public bool IsConnectionError => this is ConnectionError;
        public bool IsAuthenticationError => this is AuthenticationError;

        [Serializable] public sealed class Timeout(string item) : ServiceError { internal readonly string item = item; }
        [Serializable] public sealed class HttpError(HttpStatusCode status, string prase) : ServiceError { internal readonly HttpStatusCode _status = status; internal readonly string _prase = prase; }
        [Serializable] public sealed class NotFound(string item) : ServiceError { internal readonly string item = item; }
        [Serializable] public sealed class ConnectionError(string item) : ServiceError { internal readonly string item = item; }
        [Serializable] public sealed class AuthenticationError(string item) : ServiceError { internal readonly string item = item; }
    }

    /// What the client works with: its logger.
    public sealed class Context(ILogger logger)
    {
        internal readonly ILogger logger = logger;

        /// How long a call may take before it ends in Timeout.
        internal static readonly TimeSpan timeout = TimeSpan.FromSeconds(30);

        /// GETs the service's companies address with the credentials: Ok with them when the API answers.
        public FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>>> CheckApiAccess(BcServiceInfo.ServiceInfo serviceInfo, BcServiceInfo.Credentials credentials) =>
            Vallavan.Workspace.AgentLoops.FromTask(() => checkApiAccessAsync(serviceInfo, credentials));

        /// <summary>
        /// Every failure is reported against the ODataServices endpoint, since that is the only
        /// endpoint this check calls.
        /// </summary>
        async Task<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>>> checkApiAccessAsync(BcServiceInfo.ServiceInfo serviceInfo, BcServiceInfo.Credentials credentials)
        {
            var endPoint = BcServiceInfo.ServiceEndPoint.ODataServices;
            var url = serviceInfo.CompaniesUrl;
            FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>> fail(ServiceError error) =>
                FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>>.NewError(Tuple.Create(endPoint, error));
            // Windows credentials send the process's own identity through the handler; Basic and
            // Entra ID credentials go in the Authorization header instead, and any other kind
            // sends no header.
            using var handler = new HttpClientHandler { UseDefaultCredentials = credentials.IsWindowsCredentials };
            using var client = new HttpClient(handler) { Timeout = timeout };
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (credentials is BcServiceInfo.Credentials.BasicCredentials basic)
            {
                // The header value is Base64 of the UTF-8 bytes of user:password; for example,
                // user ann with password pw encodes the text ann:pw.
                var userPassword = Encoding.UTF8.GetBytes(basic.Item.UserName + ":" + basic.Item.Password);
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(userPassword));
            }
            else if (credentials is BcServiceInfo.Credentials.EntraIdCredentials entraId)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", entraId.Item.AccessToken);
            }
            // Only the address is logged, never the credentials.
            logger.Debug("{descriptor} GET {url}", descriptor, url);
            try
            {
                using var response = await client.SendAsync(request);
                // The success guard comes first, so any 2xx is Ok before the status cases are
                // tested; 401 and 403 become AuthenticationError with text such as 401
                // Unauthorized, 404 becomes NotFound, and every other status becomes HttpError.
                return response.StatusCode switch
                {
                    _ when response.IsSuccessStatusCode => FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>>.NewOk(credentials),
                    HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden => fail(ServiceError.NewAuthenticationError($"{(int)response.StatusCode} {response.ReasonPhrase}")),
                    HttpStatusCode.NotFound => fail(ServiceError.NewNotFound($"{url} not found")),
                    _ => fail(ServiceError.NewHttpError(response.StatusCode, response.ReasonPhrase)),
                };
            }
            catch (TaskCanceledException e)
            {
                // HttpClient reports its own timeout as a cancelled task, so this catch is where
                // the 30-second limit ends up.
                return fail(ServiceError.NewTimeout(e.Message));
            }
            catch (HttpRequestException e)
            {
                // Failures to connect or send become ConnectionError with the exception's message;
                // any other exception propagates to the caller.
                return fail(ServiceError.NewConnectionError(e.Message));
            }
        }

        /// Signs in to the service: checks API access with the credentials and logs how it went.
        public FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>>> AuthenticateAsync(BcServiceInfo.ServiceInfo serviceInfo, BcServiceInfo.Credentials credentials) =>
            ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new AuthenticateBody(this, serviceInfo, credentials));

        /// Signs in to the service with an Entra ID account: its credentials when the API answers.
        public FSharpAsync<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>>> AuthenticateEntraIdAsync(BcServiceInfo.ServiceInfo serviceInfo, BcCredentialManager.EntraIdCredentials entraIdCredentials) =>
            AsyncPrimitives.MakeAsync(new EntraIdAuthenticateBind(AuthenticateAsync(serviceInfo, BcServiceInfo.Credentials.NewEntraIdCredentials(entraIdCredentials)), new EntraIdCredentialsResult(entraIdCredentials)));
    }

    internal sealed partial class ResultDelay
    {
        /// <summary>
        /// Stores one sign-in result, given at construction, in a public field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>> result;

        [DebuggerNonUserCode]
        internal ResultDelay(FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>> result)
        {
            this.result = result;
        }
    }

    /// Returns the sign-in's result.
    [Serializable]
    internal sealed class ResultReturn : FSharpFunc<AsyncActivation<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>>>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>> value;

        [DebuggerNonUserCode]
        internal ResultReturn(FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>> value)
        {
            this.value = value;
        }

        /// <summary>
        /// Completes the given activation successfully with the stored value, without any further
        /// waiting.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>>> ctxt)
        {
            return AsyncActivation<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, ServiceError>>>.Success(ctxt, value);
        }
    }
}
