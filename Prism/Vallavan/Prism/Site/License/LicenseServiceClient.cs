/*
 * Checks a Prism license against a remote license service and reports the outcome as an F# async
 * result. checkLicenseAsync builds a deferred async that reads the ambient cancellation token,
 * creates an HTTP client that is disposed after use, and awaits postLicenseRequestAsync. That
 * method serializes a request built from the hash and version, posts it, and passes the body text
 * to parseResponse, which maps the service's status code to a LicenseCheckStatus case. Exceptions
 * anywhere in the check become an Error result through ExceptionToAsyncResult rather than
 * propagating, and nothing runs until the returned async is started.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Serilog;
using System.Text;
using System.Net.Http;
using System.Threading;
using System.Text.Json;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
using App.Serialization;

namespace Vallavan.Prism.Site.License;

public static partial class LicenseServiceClient {
    
    /// <summary>
    /// Requests are serialized and responses deserialized with these same options, so their naming
    /// and field settings must match the service's JSON.
    /// </summary>
    internal static JsonSerializerOptions serializerOptions => SerializerConfig.Options;
    
    /// Parses the response from the service, handles scenarios and converts to our expected types
    internal static FSharpResult<LicenseCheckStatus, string> parseResponse(string responseStr) {
        // Any exception from deserializing or from reading the parsed fields is caught below and
        // returned as an Error, so this method does not throw to its callers.
        try {
            var content
                = JsonSerializer.Deserialize<LicenseServiceResponse<CheckPrismLicenseResponse>>(
                    responseStr,
                    options: serializerOptions
                );

            if (!content.success)
                return FSharpResult<LicenseCheckStatus, string>
                    .NewError($"License service returned an error: {content.errorMessage}" );

            var responseBody = content.body;

            // Blank or whitespace-only messages become ValueNone, so callers only see a message
            // when it has visible text.
            var message
                = string.IsNullOrWhiteSpace(responseBody.message)
                    ? FSharpValueOption<string>.ValueNone
                    : FSharpValueOption<string>.NewValueSome(responseBody.message);
            
            // Codes 0, 1 and 2 map to Ok, Suspicious and Blacklisted, and all three are Ok results
            // because the check itself succeeded; any other code, for example 3, yields the Error
            // "Unexpected license status code: 3".
            switch (responseBody.status) {
                case 0:
                    return FSharpResult<LicenseCheckStatus, string>.NewOk(LicenseCheckStatus.NewOk(message));
                case 1:
                    return FSharpResult<LicenseCheckStatus, string>.NewOk(LicenseCheckStatus.NewSuspicious(message));
                case 2:
                    return FSharpResult<LicenseCheckStatus, string>.NewOk(LicenseCheckStatus.NewBlacklisted(message));
                default:
                    return FSharpResult<LicenseCheckStatus, string>
                        .NewError($"Unexpected license status code: {responseBody.status}");
            }
        }
        catch (Exception ex) {
            return FSharpResult<LicenseCheckStatus, string>
                .NewError($"Failure trying to deserialize response {ex.Message}");
        }
    }

    /// Handles errors raised while checking the license
    internal static FSharpAsync<FSharpResult<LicenseCheckStatus, string>> ExceptionToAsyncResult(Exception ex) {
        // Wraps the message in an already-completed async so it can serve as the TryWith handler's
        // result in checkLicenseAsync.
        var value
            = FSharpResult<LicenseCheckStatus, string>
                .NewError($"Version check - error trying to deserialize from service: {ex.Message}");
        
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Return(value);
    }
    
    /// Performs the call, and gets a response
    public static FSharpAsync<FSharpResult<LicenseCheckStatus, string>>
        checkLicenseAsync(string licenseHash, string prismVersion, global::Serilog.ILogger logger) {
        var builder = ExtraTopLevelOperators.DefaultAsyncBuilder;

        // Delay postpones all work until the async runs; binding FSharpAsync.CancellationToken
        // picks up the token of the run that starts it, which is then used when reading the
        // response body.
        var check
            = builder.Delay(FSharpFunc<Unit, FSharpAsync<FSharpResult<LicenseCheckStatus, string>>>.FromConverter(_ =>
                builder.Bind(
                    FSharpAsync.CancellationToken,
                    FSharpFunc<CancellationToken, FSharpAsync<FSharpResult<LicenseCheckStatus, string>>>.FromConverter(cancellationToken => {
                        logger.Debug("Started checking license for {hash} and Prism version {version}", licenseHash, prismVersion);

                        return builder.Using(
                            VallavanSite.Current.CreateHttpClient("LicenseServiceClient"),
                            FSharpFunc<HttpClient, FSharpAsync<FSharpResult<LicenseCheckStatus, string>>>.FromConverter(http =>
                                FSharpAsync.AwaitTask(postLicenseRequestAsync(http, licenseHash, prismVersion, logger, cancellationToken))));
                    }))));

        // The outer Delay and TryWith catch exceptions from client creation, the post or the read,
        // and turn each into an Error result.
        return builder.Delay(FSharpFunc<Unit, FSharpAsync<FSharpResult<LicenseCheckStatus, string>>>.FromConverter(_ =>
            builder.TryWith(
                check,
                FSharpFunc<Exception, FSharpAsync<FSharpResult<LicenseCheckStatus, string>>>.FromConverter(ExceptionToAsyncResult))));
    }

    static async Task<FSharpResult<LicenseCheckStatus, string>> postLicenseRequestAsync(
        HttpClient http, string licenseHash, string prismVersion, global::Serilog.ILogger logger, CancellationToken cancellationToken) {
        var content
            = createRequest(licenseHash, prismVersion);

        var data
            = JsonSerializer.Serialize(content, options: serializerOptions);

        http.DefaultRequestHeaders.Accept.Add(new("application/json"));

        var stringContent
            = new StringContent(data, Encoding.UTF8, "application/json");

        // The HTTP status code is not checked; the body is always parsed, so a failed reply
        // surfaces through the service's success flag or as a deserialization Error.
        var response
            = await http.PostAsync(VallavanSite.Current.LicenseServiceCheck, stringContent);

        var responseStr
            = await response.Content.ReadAsStringAsync(cancellationToken);

        var result
            = parseResponse(responseStr);

        // The result is returned unchanged after logging; on failure the Error text is logged at
        // Debug level.
        if (result.IsOk)
            logger.Debug("License checked");
        else {
            var status
                = result.ErrorValue;
            logger.Debug("License check failure: {status}", status);
        }

        return result;
    }
}
