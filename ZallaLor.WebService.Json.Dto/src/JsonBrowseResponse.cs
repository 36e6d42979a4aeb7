/*
 * Browse result: the path that was listed and the folder names returned for it.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonBrowseResponse
    {
        public string Path { get; set; }

        public string[] Folders { get; set; }
    }
}
