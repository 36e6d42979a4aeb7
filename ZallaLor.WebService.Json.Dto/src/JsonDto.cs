/*
 * Empty base class shared by many of the message types here.
 */
using System.Web;

namespace ZallaLor.WebService.Json.Dto
{
    public class JsonDto
    {
        public JsonDto()
        {
        }
    }
}
