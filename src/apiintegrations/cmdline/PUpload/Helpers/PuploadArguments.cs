/*
 * Form-field names under which PuploadService posts the key, file and template.
 */
namespace PelraLio.PUpload.Helpers
{
    public class PuploadArguments
    {
        public const string _key = "Key";
        public const string _file = "File";
        public const string _template = "Template";
    }

}
