/*
 * Target of the command-line parser, where each Name attribute sets the option name, so /url:value
 * fills Url under Program's parser options.
 */
using MatthiWare.CommandLine.Core.Attributes;

namespace PelraLio.PUpload.Models
{
    public class PuploadModel
    {
        [Name("url")]
        public string Url { get; set; }
        [Name("file")]
        public string File { get; set; }
        [Name("key")]
        public string Key { get; set; }
        [Name("template")]
        public string Template { get; set; }
    }

}
