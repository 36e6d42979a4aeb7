/*
 * Wraps the license portal's HTTP endpoints for verification, activation, deactivation, update
 * checks and phone-home reports. Each call builds a URL from LicenseApiAddress and creates its own
 * HttpClient with a 5000 ms timeout and a certificate check. It sends the request, treats a 404 as
 * an unreachable portal, passes the body to CheckForErrors, and deserializes the result with
 * case-insensitive property matching. ActivateAsync is the only path whose certificate callback
 * writes shared state: it clears RootCertificate and then lets its handshake fill it with a copy
 * of the server certificate.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using Qualeto.CSCommon;
using Ubunye.Licensing.Types;

namespace ZallaLor.LicensePortal
{
    public class PortalApi
    {
        /// <summary>
        /// Written only by ServerCertificateCustomValidationCallback during ActivateAsync. It holds
        /// a DER copy of the certificate the server presented, so it stays null until an activation
        /// handshake passes validation.
        /// </summary>
        public static X509Certificate2? RootCertificate { get; private set; }

        /// <summary>
        /// Verifies a license key against a remote server.
        /// First made so we can check for server changes in license deactivation for clients and perform action during load
        /// </summary>
        public static async Task<LicenseVerificationResponse> VerifyAsync(string licenseKey)
        {
            // This is a process-wide setting rather than one tied to this client, so each method
            // sets it again before sending its request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // The key goes into the query string escaped, so a key containing a space is sent as
            // "%20".
            string requestUri = $"{LicenseUiApiConstants.LicenseApiAddress}claim/verify?licenseGuid={Uri.EscapeDataString(licenseKey)}";

            HttpClientHandler handler = new HttpClientHandler();
            // Accepts the connection only when the platform reports no policy errors, and records
            // nothing.
            handler.ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback2;

            HttpClient client = new HttpClient(handler);
            // A request that runs past five seconds fails with an exception from the send call
            // instead of returning a response.
            client.Timeout = TimeSpan.FromMilliseconds(5000);

            HttpResponseMessage response = await client.GetAsync(requestUri);

            // A 404 is caught here before the body is read, so it never reaches CheckForErrors as
            // "Verify Failed NotFound".
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new Exception("Portal server was not reachable");
            }

            string responseBody = await response.Content.ReadAsStringAsync();

            // Throws for every status other than 200, so the deserialization below only runs on an
            // OK response.
            CheckForErrors(response, responseBody, "Verify");

            var options = JsonOptionBuilder.GetDefaultOptions();
            options.PropertyNameCaseInsensitive = true;
            // Case-insensitive matching lets both camelCase and PascalCase JSON fields bind to the
            // response type.
            var result = JsonSerializer.Deserialize<LicenseVerificationResponse>(responseBody, options);
            return result;
        }
        public static async Task<License> ActivateAsync(string licenseKey, LicenseActivationRequest? licenseActivationInformation)
        {
            // The previous certificate is disposed and cleared before the request is sent. If this
            // activation's handshake fails, RootCertificate is then null and does not keep an
            // earlier server's certificate.
            X509Certificate2 result = RootCertificate;
            if (result != null)
            {
                result.Dispose();
            }
            RootCertificate = null;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Activation POSTs to the "{key}/activate-extended" path.
            string requestUri = $"{LicenseUiApiConstants.LicenseApiAddress}{licenseKey}/activate-extended";
            HttpClientHandler handler = new HttpClientHandler();
            // Unlike the other methods, this request uses the callback that copies the server
            // certificate into RootCertificate.
            handler.ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback;

            HttpClient client = new HttpClient(handler);
            client.Timeout = TimeSpan.FromMilliseconds(5000);

            var serializerOptions = JsonOptionBuilder.GetDefaultOptions();
            // Outgoing properties are camelCased. A null activation request serializes to the JSON
            // literal null, which becomes the body.
            serializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
            StringContent content = new StringContent(
                JsonSerializer
                .Serialize(licenseActivationInformation, serializerOptions), System.Text.Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(requestUri, content);
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new Exception("Portal server was not reachable");
            }

            string responseBody = await response.Content.ReadAsStringAsync();

            CheckForErrors(response, responseBody, "Activation");

            var options = JsonOptionBuilder.GetDefaultOptions();
            options.PropertyNameCaseInsensitive = true;
            var license = JsonSerializer.Deserialize<License>(responseBody!, options);
            return license;
        }

        public static async Task<LicenseDeactivationResponse> DeactivateAsync(string licenseKey, string fingerPrint)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // The key and the fingerprint are both escaped, and the call is sent as an HTTP
            // DELETE.
            string requestUri = $"{LicenseUiApiConstants.LicenseApiAddress}{Uri.EscapeDataString(licenseKey)}/deactivate?fingerPrint={Uri.EscapeDataString(fingerPrint)}";
            HttpClientHandler handler = new HttpClientHandler();
            handler.ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback2;

            HttpClient client = new HttpClient(handler);
            client.Timeout = TimeSpan.FromMilliseconds(5000);

            HttpResponseMessage response = await client.DeleteAsync(requestUri);
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new Exception("Portal server was not reachable");
            }

            string responseBody = await response.Content.ReadAsStringAsync();

            CheckForErrors(response, responseBody, "Deactivation");

            var options = JsonOptionBuilder.GetDefaultOptions();
            options.PropertyNameCaseInsensitive = true;
            var result = JsonSerializer.Deserialize<LicenseDeactivationResponse>(responseBody!, options);
            return result;
        }

        public static async Task<SoftwareUpdateInformation?> GetSoftwareUpdateInformationAsync(string? appVersion = null)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            string requestUri;
            // A null or empty appVersion drops the query parameter, so only the application GUID
            // path is requested.
            if (!string.IsNullOrEmpty(appVersion))
            {
                requestUri = $"{LicenseUiApiConstants.LicenseApiAddress}AppUpdates/{QualetoConstants.QualetoApplicationGuid}?appVersion={appVersion}";
            }
            else
            {
                requestUri = $"{LicenseUiApiConstants.LicenseApiAddress}AppUpdates/{QualetoConstants.QualetoApplicationGuid}";
            }


            HttpClientHandler handler = new HttpClientHandler();
            handler.ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback2;

            HttpClient client = new HttpClient(handler);
            client.Timeout = TimeSpan.FromMilliseconds(5000);

            HttpResponseMessage response = await client.GetAsync(requestUri);

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new Exception("Portal server was not reachable");
            }

            string responseBody = await response.Content.ReadAsStringAsync();

            CheckForErrors(response, responseBody, "Software Update Check");

            var options = JsonOptionBuilder.GetDefaultOptions();
            options.PropertyNameCaseInsensitive = true;
            var result = JsonSerializer.Deserialize<SoftwareUpdateInformation>(responseBody, options);
            return result;
        }

        /// <summary>
        /// Sends the metrics dictionary as a camelCased JSON object through a PUT and returns the
        /// boolean the server sends back.
        /// </summary>
        public static async Task<bool> PhoneHomeAsync(string licenseKey, IDictionary<string, object> metrics)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            string requestUri = $"{LicenseUiApiConstants.LicenseApiAddress}{Uri.EscapeDataString(licenseKey)}/phone-home";

            HttpClientHandler handler = new HttpClientHandler();
            handler.ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback2;

            HttpClient client = new HttpClient(handler);
            client.Timeout = TimeSpan.FromMilliseconds(5000);

            var serializerOptions = JsonOptionBuilder.GetDefaultOptions();
            serializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
            StringContent content = new StringContent(
                JsonSerializer
                .Serialize(metrics, serializerOptions),
            System.Text.Encoding.UTF8,
            "application/json");

            // There is no separate 404 check here, so a 404 reaches CheckForErrors and throws
            // "Phone Home Failed NotFound".
            HttpResponseMessage response = await client.PutAsync(requestUri, content);
            string responseBody = await response.Content.ReadAsStringAsync();

            CheckForErrors(response, responseBody, "Phone Home");

            var options = JsonOptionBuilder.GetDefaultOptions();
            options.PropertyNameCaseInsensitive = true;
            // The body must be a bare JSON true or false for this to deserialize into a bool.
            var result = JsonSerializer.Deserialize<bool>(responseBody, options);
            return result;
        }

        /// <summary>
        /// Runs during the TLS handshake. arg4 carries the platform's validation errors, and arg2
        /// is the server certificate.
        /// </summary>
        private static bool ServerCertificateCustomValidationCallback(
        HttpRequestMessage arg1, X509Certificate2? arg2, X509Chain? arg3, System.Net.Security.SslPolicyErrors arg4)
        {
            if (arg4 != System.Net.Security.SslPolicyErrors.None)
            {
                return false;
            }
            else
            {
                // Exporting as X509ContentType.Cert keeps only the public certificate bytes. The
                // new instance is independent of the handshake's object, which the platform may
                // dispose.
                RootCertificate = new X509Certificate2(arg2.Export(X509ContentType.Cert));
                return true;
            }
        }

        /// <summary>
        /// Performs the same error-based check as the activation callback but leaves
        /// RootCertificate untouched.
        /// </summary>
        private static bool ServerCertificateCustomValidationCallback2(
       HttpRequestMessage arg1, X509Certificate2? arg2, X509Chain? arg3, System.Net.Security.SslPolicyErrors arg4)
        {
            if (arg4 != System.Net.Security.SslPolicyErrors.None)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Maps failed responses to exceptions that carry readable messages.
        /// </summary>
        private static void CheckForErrors(HttpResponseMessage response, string responseBody, string errorPrefix)
        {
            // A 400 body is read as ProblemDetails, and its Title becomes the exception message
            // when it is present.
            if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                var options = JsonOptionBuilder.GetDefaultOptions();
                options.PropertyNameCaseInsensitive = true;
                var problem = JsonSerializer
                    .Deserialize<ProblemDetails>(responseBody, options);
                if (string.IsNullOrEmpty(problem.Title))
                {
                    // When the title is empty, the message falls back to the prefix, for example
                    // "Deactivation Failed - Bad Request".
                    throw new Exception($"{errorPrefix} Failed - Bad Request");
                }
                throw new Exception(problem.Title);
            }
            // Only 200 passes. Any other status, including 201 or 204, throws with the enum name,
            // so a 500 during activation gives "Activation Failed InternalServerError".
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception($"{errorPrefix} Failed {response.StatusCode}");
            }
        }
    }
}
