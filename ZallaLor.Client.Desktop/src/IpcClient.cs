/*
 * Sends one file or folder name over the pipe in ShellConstants. The message is one source byte (1
 * for ExternalMemory, else 0), one readMetadata byte, then the UTF-8 name; for "a.tif" as a file
 * with metadata, that is 0, 1 and five name bytes, 7 in all.
 */
using System.IO.Pipes;
using System.Text;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.Desktop
{
    public class IpcClient
    {
        public static void SendFileName(string fileName, FileSource fileSource, bool readMetadata)
        {
            var fileNameBuffer = Encoding.UTF8.GetBytes(fileName);

            var buffer = new byte[fileNameBuffer.Length + 2];

            buffer[0] = (byte)(fileSource == FileSource.ExternalMemory ? 1 : 0);
            buffer[1] = (byte)(readMetadata ? 1 : 0);
            fileNameBuffer.CopyTo(buffer, 2);

            using (var pipeClient = Connect())
            {
                pipeClient.Write(buffer, 0, buffer.Length);
                pipeClient.Flush();
                pipeClient.WaitForPipeDrain();
                pipeClient.Close();
            }
        }

        private static NamedPipeClientStream Connect()
        {
            var pipeClient = new NamedPipeClientStream(".", ShellConstants.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);

            // Throws TimeoutException if no server accepts within 1000 ms.
            pipeClient.Connect(1000);

            return pipeClient;
        }
    }
}
