/*
 * Values for one log row, which PuploadLoggingServices writes as quoted CSV columns after a
 * timestamp.
 */
namespace PelraLio.PUpload.Models
{
    public class PuploadLoggingModel
    {
        public string URL { get; set; }       
        public string File { get; set; }
        public string Template { get; set; }
        public string Response { get; set; }
    }

}
