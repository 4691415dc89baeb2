/*
 * Authentication runs here as chained asynchronous function objects built on FSharpAsync
 * primitives. AuthenticateBody logs the start, gets a computation from the Context's
 * CheckApiAccess, and uses AuthenticateCheckBind to feed that computation's result into
 * AuthenticationResultLogger. The logger writes one log entry chosen by the result's case, then
 * returns a workflow that yields that same result unchanged, built from LogThenResultBind,
 * ResultContinuation and ResultDelay. A second group turns a Credentials result into an
 * EntraIdCredentials result: EntraIdCredentialsResult swaps the Ok value for stored Entra ID
 * credentials and passes the error pair through. EntraIdAuthenticateBind joins that mapping to an
 * upstream computation, and every class keeps its captured values in fields set only by its
 * constructor.
 */
using System;
using System.Diagnostics;
using System.Net;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Vallavan.Prism.BcService;

public static partial class BcServiceClient
{
    internal sealed partial class ResultDelay : FSharpFunc<Unit, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>>
    {
        /// <summary>
        /// Wraps the stored result in a fresh async built from ResultReturn on each call. Because
        /// DefaultAsyncBuilder.Delay holds this function, the wrapping happens only when the
        /// workflow reaches this step, not when AuthenticationResultLogger builds the chain.
        /// </summary>
        public override FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> Invoke(Unit unitVar)
        {
            return AsyncPrimitives.MakeAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>(new ResultReturn(result));
        }
    }

    /// <summary>
    /// Binder for the Unit-typed logging step: it drops its unit argument and hands back the
    /// computation given at construction, so the chain can continue to the delayed result.
    /// </summary>
    [Serializable]
    internal sealed class ResultContinuation : FSharpFunc<Unit, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>>
    {
        /// <summary>
        /// Hidden from debugger variable views; holds the delayed computation that produces the
        /// final result.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> computation2;

        [DebuggerNonUserCode]
        internal ResultContinuation(FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> computation2)
        {
            this.computation2 = computation2;
        }

        /// <summary>
        /// Returns the same computation instance on every call and creates no new work, so repeated
        /// runs reuse one delayed computation.
        /// </summary>
        public override FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> Invoke(Unit unitVar0)
        {
            return computation2;
        }
    }

    /// <summary>
    /// Async body that first runs a Unit computation, then continues with the binder that yields
    /// the result; AuthenticationResultLogger constructs it as the last step of its returned
    /// workflow.
    /// </summary>
    [Serializable]
    internal sealed class LogThenResultBind : FSharpFunc<AsyncActivation<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>, AsyncReturn>
    {
        /// <summary>
        /// The step run first; AuthenticationResultLogger always supplies DefaultAsyncBuilder.Zero
        /// here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<Unit> computation1;

        /// <summary>
        /// Receives the unit produced by computation1 and returns the computation whose value
        /// becomes the workflow's result.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Unit, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>> part2;

        [DebuggerNonUserCode]
        internal LogThenResultBind(FSharpAsync<Unit> computation1, FSharpFunc<Unit, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>> part2)
        {
            this.computation1 = computation1;
            this.part2 = part2;
        }

        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> ctxt)
        {
            // Bind runs computation1 under the caller's activation and, when it completes, applies
            // part2 to its unit value; the continuation stays in the same activation, so
            // cancellation and exceptions reach the caller's continuations.
            return AsyncPrimitives.Bind(ctxt, computation1, part2);
        }
    }

    /// <summary>
    /// Binder applied to the outcome of CheckApiAccess: it writes exactly one log entry for that
    /// outcome and returns an async that completes with the same result value. Context supplies the
    /// logger; serviceInfo and credentials are used only to format messages.
    /// </summary>
    [Serializable]
    internal sealed class AuthenticationResultLogger : FSharpFunc<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>>
    {
        public Context @this;

        public BcServiceInfo.ServiceInfo serviceInfo;

        public BcServiceInfo.Credentials credentials;

        [DebuggerNonUserCode]
        internal AuthenticationResultLogger(Context @this, BcServiceInfo.ServiceInfo serviceInfo, BcServiceInfo.Credentials credentials)
        {
            this.@this = @this;
            this.serviceInfo = serviceInfo;
            this.credentials = credentials;
        }

        /// <summary>
        /// Logging happens while this method runs, when the binder is applied, before the async it
        /// returns is started.
        /// </summary>
        public override FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> Invoke(FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> result)
        {
            FSharpAsync<Unit> computation;
            // On Ok the message shows the credentials carried in the result, not the captured
            // credentials field.
            if (result.IsOk)
            {
                BcServiceInfo.Credentials authenticated = result.ResultValue;
                @this.logger.Information<string, BcServiceInfo.Credentials>("{descriptor} Authentication successful {credentials}", BcServiceClient.descriptor, authenticated);
                computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
            else
            {
                // The error payload is a pair: Item1 is the endpoint that failed and Item2 is the
                // reason.
                BcServiceClient.ServiceError error = result.ErrorValue.Item2;
                BcServiceInfo.ServiceEndPoint endPoint = result.ErrorValue.Item1;
                string portText;
                // CosmoAlpaca and Cloud service infos never get a port suffix. For any other case
                // the port comes from EndPointUri and is shown only when it is not the scheme's
                // default. For example, an http URI on port 7048 gives ":7048", while one on port
                // 80 gives "".
                if (!(serviceInfo is BcServiceInfo.ServiceInfo.CosmoAlpaca) && !(serviceInfo is BcServiceInfo.ServiceInfo.Cloud))
                {
                    Uri uri = serviceInfo.EndPointUri(endPoint);
                    portText = (uri.IsDefaultPort ? "" : $":{uri.Port}");
                }
                else
                {
                    portText = "";
                }
                // The result reads as the endpoint, then "on", then the host from
                // serviceInfo.Host(endPoint), then any port suffix, such as an endpoint name
                // followed by "on" and "host:7048".
                string serviceString = $"{endPoint} on {serviceInfo.Host(endPoint)}{portText}";
                // Each failure case is logged at Debug level and gets its own message template.
                // Cases are tested in order: Timeout, HttpError, then NotFound or ConnectionError;
                // anything else falls to the final branch.
                if (error.IsTimeout)
                {
                    string message = ((BcServiceClient.ServiceError.Timeout)error).item;
                    @this.logger.Debug<string, string, string>("{descriptor} Timeout connecting to {serviceString}: {err}", BcServiceClient.descriptor, serviceString, message);
                }
                else if (error.IsHttpError)
                {
                    BcServiceClient.ServiceError.HttpError httpError = (BcServiceClient.ServiceError.HttpError)error;
                    HttpStatusCode status = httpError._status;
                    string prase = httpError._prase;
                    // The status code and reason phrase stored on the HttpError case are both
                    // logged, with four values passed as an object array.
                    @this.logger.Debug("{descriptor} Http error connecting to {serviceString}: {status} - {err}", new object[] { BcServiceClient.descriptor, serviceString, status, prase });
                }
                else if (error.IsNotFound || error.IsConnectionError)
                {
                    // NotFound and ConnectionError share one template; only the case the text is
                    // read from differs.
                    string message;
                    if (error.IsNotFound)
                    {
                        message = ((BcServiceClient.ServiceError.NotFound)error).item;
                    }
                    else
                    {
                        message = ((BcServiceClient.ServiceError.ConnectionError)error).item;
                    }
                    @this.logger.Debug<string, string, string>("{descriptor} Could not connect to {serviceString}: {err}", BcServiceClient.descriptor, serviceString, message);
                }
                else
                {
                    // Any error not matched above reaches this cast, so it has to be an
                    // AuthenticationError or the cast throws InvalidCastException.
                    BcServiceClient.ServiceError.AuthenticationError authenticationError = (BcServiceClient.ServiceError.AuthenticationError)error;
                    string message = authenticationError.item;
                    // The failure message includes the captured credentials, because the error
                    // result does not carry any credentials of its own.
                    @this.logger.Debug("{descriptor} Authentication failed for {serviceString} {credentials}: {err}", new object[] { BcServiceClient.descriptor, serviceString, credentials, message });
                }
                // Both branches set computation to Zero, an async that completes at once with
                // unit. Logging is already done, so this step only gives the bind something to run
                // before the result is returned.
                computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
            // Delay defers creating the result async until the bound workflow runs this step.
            FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> computation2 = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(new ResultDelay(result));
            FSharpFunc<Unit, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>> binder = new ResultContinuation(computation2);
            // The composed workflow runs Zero, then ResultContinuation returns computation2, which
            // completes with the result passed into Invoke. The caller therefore sees exactly the
            // CheckApiAccess outcome, with logging as a side effect.
            return AsyncPrimitives.MakeAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>(new LogThenResultBind(computation, binder));
        }
    }

    /// <summary>
    /// Async body that runs the CheckApiAccess computation and passes its result to the logging
    /// binder.
    /// </summary>
    [Serializable]
    internal sealed class AuthenticateCheckBind : FSharpFunc<AsyncActivation<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>> binder;

        [DebuggerNonUserCode]
        internal AuthenticateCheckBind(FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> computation, FSharpFunc<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        /// <summary>
        /// Bind runs computation under ctxt and applies binder to its result, so the binder's async
        /// becomes the rest of this workflow.
        /// </summary>
        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Entry body of the authentication workflow; it captures the Context, the service to
    /// authenticate and the credentials to check.
    /// </summary>
    [Serializable]
    internal sealed class AuthenticateBody : FSharpFunc<Unit, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>>
    {
        public Context @this;

        public BcServiceInfo.ServiceInfo serviceInfo;

        public BcServiceInfo.Credentials credentials;

        [DebuggerNonUserCode]
        internal AuthenticateBody(Context @this, BcServiceInfo.ServiceInfo serviceInfo, BcServiceInfo.Credentials credentials)
        {
            this.@this = @this;
            this.serviceInfo = serviceInfo;
            this.credentials = credentials;
        }

        public override FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> Invoke(Unit unitVar)
        {
            // Information entry written when the body is invoked, before CheckApiAccess is called.
            @this.logger.Information<string, BcServiceInfo.ServiceInfo>("{descriptor} Authenticating {service}", BcServiceClient.descriptor, serviceInfo);
            // The computation from CheckApiAccess is run later by AuthenticateCheckBind under the
            // activation it receives.
            FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> computation = @this.CheckApiAccess(serviceInfo, credentials);
            FSharpFunc<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>, FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>> binder = new AuthenticationResultLogger(@this, serviceInfo, credentials);
            // The returned async yields the CheckApiAccess result after AuthenticationResultLogger
            // has logged it.
            return AsyncPrimitives.MakeAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>(new AuthenticateCheckBind(computation, binder));
        }
    }

    /// <summary>
    /// Completes the activation with the stored Ok result; EntraIdCredentialsResult builds it when
    /// access succeeds.
    /// </summary>
    [Serializable]
    internal sealed class EntraIdOkReturn : FSharpFunc<AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> value;

        [DebuggerNonUserCode]
        internal EntraIdOkReturn(FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> value)
        {
            this.value = value;
        }

        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> ctxt)
        {
            // Success delivers the value to the normal continuation; the result travels as data
            // and never as an exception.
            return AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>.Success(ctxt, value);
        }
    }

    /// <summary>
    /// Completes the activation with the stored Error result. It uses the Success continuation like
    /// the Ok path, so failures stay inside the Result value.
    /// </summary>
    [Serializable]
    internal sealed class EntraIdErrorReturn : FSharpFunc<AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> value;

        [DebuggerNonUserCode]
        internal EntraIdErrorReturn(FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> value)
        {
            this.value = value;
        }

        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> ctxt)
        {
            return AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>.Success(ctxt, value);
        }
    }

    /// <summary>
    /// Binder that turns an access-check result over Credentials into one over EntraIdCredentials
    /// while keeping the endpoint and error pair.
    /// </summary>
    [Serializable]
    internal sealed class EntraIdCredentialsResult : FSharpFunc<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>, FSharpAsync<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>>
    {
        /// <summary>
        /// Returned as the Ok value whenever the access check succeeds.
        /// </summary>
        public BcCredentialManager.EntraIdCredentials entraIdCredentials;

        [DebuggerNonUserCode]
        internal EntraIdCredentialsResult(BcCredentialManager.EntraIdCredentials entraIdCredentials)
        {
            this.entraIdCredentials = entraIdCredentials;
        }

        public override FSharpAsync<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> Invoke(FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> accessResult)
        {
            // On Ok the Credentials value from the check is discarded and replaced by the stored
            // Entra ID credentials.
            if (accessResult.IsOk)
            {
                FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> value = FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>.NewOk(entraIdCredentials);
                return AsyncPrimitives.MakeAsync<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>(new EntraIdOkReturn(value));
            }
            // On Error the same endpoint and error tuple is reused; only the result's Ok type
            // changes.
            Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError> errorValue = accessResult.ErrorValue;
            FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> value2 = FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>.NewError(errorValue);
            return AsyncPrimitives.MakeAsync<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>(new EntraIdErrorReturn(value2));
        }
    }

    /// <summary>
    /// Async body that runs a Credentials-result computation and maps its outcome through a binder
    /// into an EntraIdCredentials result.
    /// </summary>
    [Serializable]
    internal sealed class EntraIdAuthenticateBind : FSharpFunc<AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>, FSharpAsync<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>> binder;

        [DebuggerNonUserCode]
        internal EntraIdAuthenticateBind(FSharpAsync<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> computation, FSharpFunc<FSharpResult<BcServiceInfo.Credentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>, FSharpAsync<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }

        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> ctxt)
        {
            // Bind runs computation under ctxt, then applies binder, so a failed access check
            // reaches the caller as an Error value with its original endpoint and reason.
            return AsyncPrimitives.Bind(ctxt, computation, binder);
        }
    }

    /// <summary>
    /// Completes the activation with a stored EntraIdCredentials result, unchanged.
    /// </summary>
    [Serializable]
    internal sealed class EntraIdResultReturn : FSharpFunc<AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> value;

        [DebuggerNonUserCode]
        internal EntraIdResultReturn(FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>> value)
        {
            this.value = value;
        }

        public override AsyncReturn Invoke(AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>> ctxt)
        {
            // The stored value, Ok or Error, goes to the success continuation; this step never
            // raises.
            return AsyncActivation<FSharpResult<BcCredentialManager.EntraIdCredentials, Tuple<BcServiceInfo.ServiceEndPoint, BcServiceClient.ServiceError>>>.Success(ctxt, value);
        }
    }
}
