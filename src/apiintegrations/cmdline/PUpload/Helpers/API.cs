/*
 * Holds the relative endpoint path that PuploadService appends to the server URL.
 */
namespace PelraLio.PUpload.Helpers
{
    public class API
    {
        public const string postUrl = "/api/Patron/v2/pupload";
    }
}
