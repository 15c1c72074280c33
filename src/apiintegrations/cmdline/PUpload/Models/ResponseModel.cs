/*
 * Shape of a JSON reply; Program reads its message from both upload replies and hub status pushes.
 */
namespace PelraLio.PUpload.Models
{
    public class ResponseModel
    {        
        public string status { get; set; }
        public string message { get; set; }
        public object data { get; set; }
    }

}
