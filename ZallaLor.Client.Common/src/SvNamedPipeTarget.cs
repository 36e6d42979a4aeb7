/*
 * Forwards log text to a local named pipe from a background task, so Write never waits on the
 * pipe. Write trims a bounded concurrent queue, adds the message and signals an event. The task
 * started in the constructor waits on that event. It then opens a fresh pipe connection for each
 * message and writes it as UTF-8 until the queue is empty or cancellation is requested. Dispose
 * cancels the token that this loop checks.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZallaLor.Client.Common
{
    public class SvNamedPipeTarget : IDisposable
    {
        public const string PipeName = "SvLogger-142BEB65-0F4C-4FBA-82B3-744DBE132CAC";

        public const int TimeOut = 300;

        private readonly ConcurrentQueue<string> _logMessages;

        private Task _task;

        private readonly AutoResetEvent _sendEvent;

        private readonly CancellationTokenSource _cancellationTokenSource;

        public SvNamedPipeTarget()
        {
            _logMessages = new ConcurrentQueue<string>();
            _sendEvent = new AutoResetEvent(false);
            _cancellationTokenSource = new CancellationTokenSource();
            StartSendingMessages();
        }

        public void Write(string logMessage)
        {
            string str;

            // The oldest entries are dropped so the queue holds at most 16 messages: with 20
            // queued, five are removed and the new one makes 16. Trimming runs even when the new
            // message is empty.
            while (_logMessages.Count > 15)
            {
                _logMessages.TryDequeue(out str);
            }
            if (string.IsNullOrEmpty(logMessage))
            {
                return;
            }
            _logMessages.Enqueue(logMessage);
            _sendEvent.Set();
        }

        private NamedPipeClientStream Connect()
        {
            NamedPipeClientStream namedPipeClientStream = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.None);
            namedPipeClientStream.Connect(100);
            return namedPipeClientStream;
        }

        private void StartSendingMessages()
        {
            this._task = Task.Factory.StartNew(() => SendMessages(_cancellationTokenSource.Token), _cancellationTokenSource.Token);
        }

        private void SendMessages(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // One wake-up can stand for several Write calls, since the auto-reset event
                    // merges signals; the inner loop drains by count so no message is left
                    // waiting.
                    _sendEvent.WaitOne();
                    while (!token.IsCancellationRequested && _logMessages.Count > 0)
                    {
                        if (!Send())
                        {
                            if (token.IsCancellationRequested)
                            {
                                break;
                            }
                            // Send fails only when no connection was made, and the message is
                            // still queued. The loop pauses 300 ms and retries instead of
                            // spinning.
                            Thread.Sleep(TimeOut);
                        }
                    }
                }
            }
            finally
            {
                _task = null;
            }
        }

        private bool Send()
        {
            bool connected = false;

            try
            {
                using (NamedPipeClientStream namedPipeClientStream = Connect())
                {
                    connected = true;

                    // Write's trimming can empty the queue between the count check and this point,
                    // in which case a single dot is sent instead.
                    if (!_logMessages.TryDequeue(out string str))
                    {
                        str = ".";
                    }

                    byte[] bytes = Encoding.UTF8.GetBytes(str);
                    namedPipeClientStream.Write(bytes, 0, bytes.Length);
                    namedPipeClientStream.WaitForPipeDrain();
                    namedPipeClientStream.Flush();
                    namedPipeClientStream.Close();
                }
            }
            catch (TimeoutException)
            {
            }
            catch (IOException)
            {
            }
            // True means the connection opened, whether or not the write then completed.
            return connected;
        }

        protected void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            _cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
