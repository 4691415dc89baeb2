/*
 * Turns a feedback record into either a MIME email written to a stream or an XML document posted
 * to a feedback server. Both public entry points are F# async values that read the ambient F#
 * cancellation token and then await a Task-based core method, so no work starts until the async is
 * run. The send path serializes with toXml, rejects oversized payloads, posts them and reads
 * status and message from the XML reply. Failures other than cancellation are recorded on the
 * tracing span and rethrown through RecordAndRethrow.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using App.Serialization;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using MimeKit;
using Serilog;
using Vallavan.Basis;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Vallavan.Basis.OpenTelemetryExtensions;

namespace Vallavan.Prism.Site.Feedback
{
    /// <summary>
    /// Static class for sending feedback to Vallavan Prism's feedback server.
    /// </summary>
    public static partial class FeedbackClient
    {
        internal static Trace<Feedback> trace => FeedbackTrace.Log;

        /// <summary>
        /// Binding FSharpAsync.CancellationToken passes the token of the running F# computation
        /// into the Task core, so cancelling the async also cancels the file read and the stream
        /// write.
        /// </summary>
        public static FSharpAsync<Unit> writeEmlToStreamAsync(Feedback feedback, Stream output) =>
            DefaultAsyncBuilder.Bind(
                FSharpAsync.CancellationToken,
                FuncConvert.FromFunc<CancellationToken, FSharpAsync<Unit>>(
                    cancellationToken => FSharpAsync.AwaitTask(
                        writeEmlToStreamCoreAsync(feedback, output, cancellationToken))));

        static async Task writeEmlToStreamCoreAsync(Feedback feedback, Stream output, CancellationToken cancellationToken)
        {
            using var span = trace.Info("writeEmlToStreamAsync");

            using var msg = new MimeMessage();

            // The sender is added only when the address is non-blank and parses; otherwise the
            // message is written with no From address rather than failing.
            if (!string.IsNullOrWhiteSpace(feedback.fromEmail))
            {
                if (InternetAddress.TryParse(feedback.fromEmail, out var mimeAddress))
                {
                    msg.From.Add(mimeAddress);
                }
            }

            msg.To.Add(
                new MailboxAddress("Vallavan Feedback", "feedback@vendor.example"));
            msg.Subject = $"{feedback.productName} {feedback.productVersion} feedback";

            var builder = new BodyBuilder
            {
                TextBody = feedback.description
            };

            // The log is attached as log.txt only when it has content, so an empty log adds no
            // empty attachment.
            if (feedback.log.Length > 0)
            {
                builder.Attachments.Add("log.txt", feedback.log.ToArray());
            }

            // File.Exists returns false for a null, empty or missing path, so any of these simply
            // skips this attachment.
            if (File.Exists(feedback.attachmentFilePath))
            {
                var attachment = await File.ReadAllBytesAsync(feedback.attachmentFilePath, cancellationToken);

                builder.Attachments.Add("specific-log.txt", attachment);
            }

            if (!feedback.imageAttachmentData.IsEmpty)
            {
                var data = feedback.imageAttachmentData.ToArray();

                builder.Attachments.Add("screenshot.png", data);
            }

            // The body is built from the builder here, so every attachment must be added above
            // this line.
            msg.Body = builder.ToMessageBody();

            await msg.WriteToAsync(output, cancellationToken);
        }

        /// <summary>
        /// Every branch throws, so this never returns a value. A size error is rethrown unchanged
        /// so callers can tell it apart, and any other error is wrapped in a generic exception that
        /// keeps the original as InnerException.
        /// </summary>
        internal static FSharpAsync<Unit> RecordAndRethrow(
            Activity span, Exception x)
        {
            switch (x)
            {
                case FeedbackSizeExceededException:

                    span.RecordException(x);

                    throw x;

                default:

                    span.RecordException(x);

                    throw new Exception("Error sending feedback", x);
            }
        }

        public static FSharpAsync<Unit> sendAsync(Feedback feedback, Uri resource, ILogger logger) =>
            DefaultAsyncBuilder.Bind(
                FSharpAsync.CancellationToken,
                FuncConvert.FromFunc<CancellationToken, FSharpAsync<Unit>>(
                    cancellationToken => FSharpAsync.AwaitTask(
                        sendCoreAsync(feedback, resource, cancellationToken))));

        static async Task sendCoreAsync(Feedback feedback, Uri resource, CancellationToken cancellationToken)
        {
            using var span = trace.Info("sendAsync");

            // The null-conditional call lets this line run even when trace.Info returned no span.
            span?
                .SetTag("resource", resource)
                ;

            try
            {
                var payload = toXml(feedback).ToString();

                // The limit counts characters of the serialized XML. A 3,000,000-character payload
                // throws here before any HTTP client is created, and the catch below rethrows it
                // unwrapped.
                if (payload.Length > 2500000)
                {
                    throw new FeedbackSizeExceededException();
                }

                using var client = Prism.Site.VallavanSite.Current.CreateHttpClient("Feedback");

                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/xml"));

                using var requestContent = new StringContent(
                    payload,
                    Encoding.UTF8,
                    "application/xml");

                var response =
                    await client.PostAsync(resource, requestContent);

                var responseStr =
                    await response.Content.ReadAsStringAsync(cancellationToken);

                var responseXml =
                    XDocument.Parse(responseStr);

                var responseRoot =
                    responseXml.Root;

                // A null status stops processing with a generic error before the message is used.
                var status = childText(responseRoot, "status");

                var message = childText(responseRoot, "message");

                if (status == null)
                {
                    throw new Exception("Error sending feedback");
                }

                // Any status other than "ok" produces the service-down error with the server
                // message appended. For example, status "error" with message "busy" ends in "...
                // (busy)".
                if (!string.Equals(status, "ok")
                    || string.Equals(status, "error"))
                {
                    var diagnostic =
                        $"Service down, please try again later or send your feedback via email to feedback@vendor.example ({message})";

                    throw new Exception(diagnostic);
                }
            }
            catch (Exception x) when (x is not OperationCanceledException)
            {
                // The filter lets OperationCanceledException propagate directly, so a cancelled
                // send is neither recorded nor wrapped.
                RecordAndRethrow(span, x);
            }
        }
    }
}
