/*
 * Update-check answer: a name, a download location, release notes, a message and a desktop version
 * string.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonCapturePackUpdateResponse
    {
        public string Name { get; set; }

        // Where to get the update
        public string Url { get; set; }

        // Release information
        public string ReleaseNotes { get; set; }

        public string Message { get; set; }

        public string DesktopVersion { get; set; }
    }
}
