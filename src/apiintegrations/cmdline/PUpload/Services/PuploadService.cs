/*
 * Posts the upload as a multipart form to the server's patron upload endpoint and returns the
 * reply body as a string. Program parses that string as ResponseModel, so exceptions are turned
 * into the same JSON shape here.
 */
using Newtonsoft.Json;
using PelraLio.PUpload.Helpers;
using PelraLio.PUpload.Models;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelraLio.PUpload.Services
{
    public class PuploadService : IDisposable
    {
        public async Task<string> UploadPatronDataAsync(PuploadModel puploadModel)
        {
            try
            {
                using (MultipartFormDataContent form = new MultipartFormDataContent())
                using (HttpClient client = new HttpClient())
                {
                    Uri uri = new Uri(puploadModel.Url + API.postUrl);
                    byte[] fileContent = File.ReadAllBytes(puploadModel.File);
                    form.Add(new StringContent(puploadModel.Key), PuploadArguments._key);
                    // The path exactly as typed on the command line is sent as the part's file
                    // name.
                    form.Add(new StreamContent(new MemoryStream(fileContent)), PuploadArguments._file, puploadModel.File);
                    if (puploadModel.Template != null)
                    {
                        form.Add(new StringContent(puploadModel.Template), PuploadArguments._template);
                    }
                    // A post that runs longer than 20 minutes throws, and the catch below handles
                    // it.
                    client.Timeout = TimeSpan.FromMinutes(20);
                    var response = await client.PostAsync(uri, form);
                    // The body is returned whatever the HTTP status code is.
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including an unreadable file or a timeout, is reported with
                // status "401" and the exception's message.
                return JsonConvert.SerializeObject(new ResponseModel
                {
                    status = "401",
                    message = ex.Message
                });
            }
        }
        /// <summary>
        /// Only suppresses finalization, which lets Program hold the service in a using statement.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
