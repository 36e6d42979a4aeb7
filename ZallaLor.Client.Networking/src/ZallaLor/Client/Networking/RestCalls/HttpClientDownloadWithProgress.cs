/*
 * Streams one HTTP download to a file in 8192-byte blocks and raises ProgressChanged after each
 * block is written. StartDownload does the whole transfer. Cancel works through the shared token
 * source, which StartDownload passes to the request, the reads and the writes. A cancellation that
 * came from that source ends the download quietly. Any other failure, such as a non-success status
 * or an I/O error, reaches the caller.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZallaLor.Client.Networking.RestCalls
{
    /// <summary>
    /// Downloads a file to a path, reporting the bytes received (and the share of the whole when the server
    /// names its size) after each block; Cancel stops it and leaves the token cancelled for the caller to see.
    /// </summary>
    public class HttpClientDownloadWithProgress : IDisposable
    {
        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);

        private readonly string _downloadUrl;
        private readonly string _destinationFilePath;
        private HttpClient _httpClient;

        /// <summary>
        /// Public so the caller can check IsCancellationRequested after StartDownload returns. A
        /// quiet return looks the same whether or not the download finished, so this check is the
        /// only way to tell.
        /// </summary>
        public readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public event ProgressChangedHandler ProgressChanged;

        public HttpClientDownloadWithProgress(string downloadUrl, string destinationFilePath)
        {
            _downloadUrl = downloadUrl;
            _destinationFilePath = destinationFilePath;
        }

        public async Task StartDownload()
        {
            // With an infinite timeout, HttpClient never cancels on its own. A long download
            // therefore ends only when it completes, fails or is cancelled through the token.
            _httpClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive. The body is then read
                // block by block below instead of being buffered in memory first.
                using (var response = await _httpClient.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead, _cancellationTokenSource.Token))
                {
                    response.EnsureSuccessStatusCode();
                    // Null when the server sends no Content-Length. In that case the percentage
                    // stays null for the whole download.
                    var totalBytes = response.Content.Headers.ContentLength;

                    using (var contentStream = await response.Content.ReadAsStreamAsync())
                    using (var fileStream = new FileStream(_destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                    {
                        var buffer = new byte[8192];
                        long totalRead = 0;
                        int read;
                        while ((read = await contentStream.ReadAsync(buffer, 0, buffer.Length, _cancellationTokenSource.Token)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, read, _cancellationTokenSource.Token);
                            totalRead += read;
                            // The percentage is rounded to two decimals. For example, 4096 of
                            // 10000 bytes gives 40.96. A null or zero length makes the comparison
                            // false, so null is passed and a division by zero is avoided.
                            ProgressChanged?.Invoke(totalBytes, totalRead, totalBytes > 0 ? Math.Round((double)totalRead / totalBytes.Value * 100, 2) : (double?)null);
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (_cancellationTokenSource.IsCancellationRequested)
            {
                // The caller reads the cancelled token and tells the user.
            }
        }

        /// <summary>
        /// Only signals the token. The running StartDownload stops at its next awaited call and
        /// then returns without throwing.
        /// </summary>
        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            // _httpClient is null until StartDownload has run, hence the null-conditional call.
            _httpClient?.Dispose();
            _cancellationTokenSource.Dispose();
        }
    }
}
