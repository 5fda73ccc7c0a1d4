/*
 * Turns a failed HTTP response into a ServiceErrorException and returns quietly on success. It
 * reads the body as text, tries to parse it as a JSON ServiceErrorResponse, disposes the content,
 * then throws. The thrown error holds either the parsed body or a new one whose only message is
 * the reason phrase.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Common.Support.ErrorHandling
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task EnsureSuccessStatusCodeOrThrowServiceErrorException(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode) return;

            var stringContent = await response.Content.ReadAsStringAsync();

            // Null when the body is empty, JSON null or not a JSON error object, which leads to the
            // reason-phrase fallback below.
            ServiceErrorResponse serviceErrorResponse = null;
            try
            {
                serviceErrorResponse = JsonConvert.DeserializeObject<ServiceErrorResponse>(stringContent);
            }
            catch (JsonException)
            {
            }

            // The body is already read into a string, so disposing the content here loses nothing
            // the throws below need.
            if(response.Content != null)
                response.Content.Dispose();

            if (serviceErrorResponse != null)
                throw new ServiceErrorException(response.StatusCode, serviceErrorResponse);

            throw new ServiceErrorException(response.StatusCode, new ServiceErrorResponse
            {
                Message = response.ReasonPhrase
            });

        }
    }
}
