/*
 * Sends a stream as HTTP content by copying it in chunks whose size adapts to the measured copy
 * speed, with optional progress reports. SerializeToStreamAsync runs StreamContent's non-public
 * PrepareContent step, then CopyAsync starts CopyToAsync and, for seekable sources, disposes the
 * source after a successful copy. CopyToAsync keeps a running byte count that a timer reports
 * every interval and that is reported once more at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZallaLor.Client.Networking
{
	/// <summary>
	/// HTTP content to serialize in chunks
	/// </summary>
	public class BufferedStreamContent : StreamContent
	{
		private readonly Stream? _content;
		private readonly IProgress<long>? _progress;
		private readonly int _progressInterval;
		/// <summary>
		/// Reset to zero at the start of each copy and read by the timer callback on another thread
		/// while the loop adds to it.
		/// </summary>
		private long _totalBytesWritten;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="content">Stream to copy content from</param>
		/// <param name="progress">Stream progress report</param>
		/// <param name="progressInterval">Interval to report stream progress</param>
		public BufferedStreamContent(Stream content, IProgress<long>? progress, int progressInterval = 1000) : base(content)
		{
			_content = content;
			_progress = progress;
			// In milliseconds; it is both the timer period and the target duration of one
			// read-write round when sizing chunks.
			_progressInterval = progressInterval;
		}

		// This is the key portion as it ensures the stream is serialized in chunks rather than
		// trying to serialize the whole thing at once, leading to deadlocks...
		protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			typeof(StreamContent).InvokeMember("PrepareContent", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, this, Array.Empty<object>());
			// Only a seekable source gets disposed, and only after the copy succeeds.
			return CopyAsync(_content, stream, (_content.CanSeek) ? true : false);
		}

		// ReSharper disable once MemberCanBeMadeStatic.Local
		private Task CopyAsync(Stream source, Stream destination, bool disposeSource, CancellationToken cancellationToken = default)
		{
			try
			{
				Task copyTask = 
					CopyToAsync(source, destination, cancellationToken);
				return disposeSource
					? DisposeSourceWhenCompleteAsync(copyTask, source)
					: copyTask;
			}
			catch (Exception exc)
			{
				// Turns an exception thrown while starting the copy into a faulted task.
				return Task.FromException(exc);
			}
		}

		private async Task CopyToAsync(Stream source, Stream destination,
			CancellationToken cancellationToken)
		{
			// Without a progress sink there is no timer and no final report.
			Timer? timer = _progress != null
				? new Timer(_ => _progress.Report(_totalBytesWritten), null, _progressInterval,
					_progressInterval)
				: null;

			// 8 MiB is the largest chunk; reads start at 4096 bytes.
			byte[] buffer = new byte[1 << 23];
			int r;
			long dynamicBufferSize = 1 << 12;

			try
			{
				_totalBytesWritten = 0;
				Stopwatch? sw = Stopwatch.StartNew();

				while ((r = await source.ReadAsync(buffer, 0, (int) dynamicBufferSize, cancellationToken)
					. ConfigureAwait(false)) != 0)
				{
					await destination
						.WriteAsync(buffer, 0, r, cancellationToken)
						.ConfigureAwait(false);

					long elapsed = sw.ElapsedMilliseconds;

					// Scales the chunk so one round takes about one interval, rounded up to a
					// multiple of 4096; e.g. interval 1000, chunk 4096, 2 ms elapsed gives
					// 2,048,000, exactly 500 × 4096. Elapsed counts as at least 1 to avoid
					// dividing by zero.
					long adjustedBufferSize =
						((((_progressInterval * dynamicBufferSize) / Math.Max(1, elapsed)) - 1 >> 12) + 1 << 12);
					// Clamps the size to between 4096 bytes and the buffer length.
					dynamicBufferSize = Math.Min(1 << 23,
						Math.Max(Math.Min(buffer.LongLength, 1 << 12), adjustedBufferSize));

					_totalBytesWritten += r;

					sw.Restart();
				}

				// Reports the final count even when the copy ends before a timer tick.
				_progress?.Report(_totalBytesWritten);
			}
			finally
			{
				timer?.Dispose();
			}
		}

		static void DisposeSource(IDisposable source)
		{
			try
			{
				// Exceptions from Dispose are swallowed so they never replace the copy's result.
				source.Dispose();
			}
			catch
			{
			}
		}

		static Task DisposeSourceWhenCompleteAsync(Task task, IDisposable source)
		{
			switch (task.Status)
			{
				case TaskStatus.RanToCompletion:
					DisposeSource(source);
					return Task.CompletedTask;
				// A failed or canceled copy is returned as is, leaving the source undisposed.
				case TaskStatus.Faulted:
				case TaskStatus.Canceled:
					return task;
				default:
					return task.ContinueWith(static (completed, innerSource) =>
					{
						// Rethrows any fault or cancellation first, so the source is disposed only
						// after success.
						completed.GetAwaiter().GetResult();
						DisposeSource((Stream) innerSource!);
					}, source, CancellationToken.None,
						TaskContinuationOptions.DenyChildAttach |
						TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
			}
		}
	}
}
