/*
 * Console and log texts used by Program: the usage line, the missing-file and size-limit errors,
 * and the notice printed before the upload.
 */
namespace PelraLio.PUpload.Helpers
{
    public class Message
    {
        public const string usage = "Usage: /url:{PelraLio URL} /file:{filespec} /key:{API key} /template:{name of custom template}";
        public const string fileNotFound = "File not found";
        public const string fileSize = "File size exceed limit of 2 MB.";
        public const string waitingResponse = "Pupload waiting for the server response.";
    }   

}
