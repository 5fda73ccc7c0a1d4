/*
 * Checks EnsureSuccessStatusCodeOrThrowServiceErrorException against canned HTTP responses. A
 * success passes, and a JSON error body fills the exception's message and its ServiceErrorReponse
 * details. An empty or non-JSON error body still throws, with the status's reason phrase as the
 * message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Support.ErrorHandling;
using Xunit;

namespace Common.Tests
{
    public class SupportTests
    {
        /// <summary>
        /// Answers every request with the single reply it was given, so GetAsync to localhost
        /// completes without opening any connection.
        /// </summary>
        private class ReplyHandler : HttpMessageHandler
        {
            private readonly HttpResponseMessage reply;

            public ReplyHandler(HttpResponseMessage reply)
            {
                this.reply = reply;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                return Task.FromResult(reply);
            }
        }

        private static Task<HttpResponseMessage> Get(HttpStatusCode status, string body)
        {
            var client = new HttpClient(new ReplyHandler(new HttpResponseMessage(status) { Content = new StringContent(body) }));
            return client.GetAsync("http://localhost/");
        }

        [Fact]
        public async Task EnsureSuccessStatusCodeOrThrowServiceErrorException()
        {
            await (await Get(HttpStatusCode.OK, "")).EnsureSuccessStatusCodeOrThrowServiceErrorException();

            // Each JSON field is expected to land on the same-named ServiceErrorReponse property,
            // with Message becoming the exception message and the Z timestamp coming back as UTC.
            var notFound = await Get(HttpStatusCode.NotFound,
                "{\"Message\":\"gone\",\"Request\":\"GET /x\",\"Trace\":\"at X\",\"MachineName\":\"m1\",\"Timestamp\":\"2026-01-02T03:04:05Z\"}");
            var error = await Assert.ThrowsAsync<ServiceErrorException>(() => notFound.EnsureSuccessStatusCodeOrThrowServiceErrorException());
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            Assert.Equal("gone", error.Message);
            Assert.Equal("GET /x", error.ServiceErrorReponse.Request);
            Assert.Equal("at X", error.ServiceErrorReponse.Trace);
            Assert.Equal("m1", error.ServiceErrorReponse.MachineName);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), error.ServiceErrorReponse.Timestamp);

            // An empty body gives no message to read, so the exception is expected to fall back to
            // the reason phrase HttpResponseMessage sets by default for the status.
            var failed = await Get(HttpStatusCode.InternalServerError, "");
            error = await Assert.ThrowsAsync<ServiceErrorException>(() => failed.EnsureSuccessStatusCodeOrThrowServiceErrorException());
            Assert.Equal(HttpStatusCode.InternalServerError, error.StatusCode);
            Assert.Equal("Internal Server Error", error.Message);

            // A body that is not JSON is expected to get the same reason-phrase fallback instead
            // of a parse error.
            var page = await Get(HttpStatusCode.BadGateway, "<html>Bad Gateway</html>");
            error = await Assert.ThrowsAsync<ServiceErrorException>(() => page.EnsureSuccessStatusCodeOrThrowServiceErrorException());
            Assert.Equal(HttpStatusCode.BadGateway, error.StatusCode);
            Assert.Equal("Bad Gateway", error.Message);
        }
    }
}
