/*
 * Command-line entry point that uploads one file to a server and reports the outcome. It parses
 * slash-style arguments into PuploadModel, adds a scheme to the URL if needed, checks that the
 * file exists, and then opens a SignalR hub connection for the tenant so the server can push a
 * status message. A file of at most 2 MB is posted through PuploadService. The reply or error text
 * is then printed and added to the CSV log, and each early exit also prints and logs its message.
 */
using MatthiWare.CommandLine;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using PelraLio.PUpload.Helpers;
using PelraLio.PUpload.Models;
using PelraLio.PUpload.Services;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PelraLio.PUpload
{
    class Program
    {
        static async Task Main(string[] args)
        {
            var logger = new PuploadLoggingServices();
            // At least three arguments are needed, one each for url, file and key; with fewer, the
            // usage text is printed and logged.
            if (args.Length > 2)
            {
                var parserOptions = new CommandLineParserOptions
                {
                    PrefixShortOption = "/",
                    PostfixOption = ":"
                };
                var parser = new CommandLineParser<PuploadModel>(parserOptions);
                var results = parser.Parse(args);
                PuploadModel pUploadModel = results.Result;

                // Template is optional, but the other three must be present.
                if (pUploadModel.Url == null || pUploadModel.File == null || pUploadModel.Key == null)
                {
                    Console.WriteLine(Message.usage);
                    logger.Write(new PuploadLoggingModel
                    {
                        Response = Message.usage
                    });
                    return;
                }
                
                if (!pUploadModel.Url.ToLower().Trim().Contains("http"))
                {
                    pUploadModel.Url = $"https://{pUploadModel.Url.Trim()}";
                }
                
                PuploadLoggingModel puploadLogging = new PuploadLoggingModel
                {
                    File = pUploadModel.File,
                    URL = pUploadModel.Url,
                    Template = pUploadModel.Template
                };

                var fileInfo = new FileInfo(pUploadModel.File);
                if (!fileInfo.Exists)
                {
                    puploadLogging.Response = Message.fileNotFound;
                    Console.WriteLine(puploadLogging.Response);
                    logger.Write(puploadLogging);
                    return;
                }

                // SignalR
                var subdomain = pUploadModel.Url.Split('.')[0].Split('/')[2];
                var connection = new HubConnectionBuilder()
                .WithUrl(pUploadModel.Url + "/puploadclienthub")
                .WithAutomaticReconnect()
                .Build();

                await connection.StartAsync();
                await connection.InvokeAsync("RegisterTenant", subdomain);

                // Runs when the server pushes a status message: it prints the message, then
                // unregisters the tenant and stops the connection without awaiting either call.
                connection.On<object>("puploadstatus", responseModel =>
                {
                    ResponseModel Result = JsonConvert.DeserializeObject<ResponseModel>(responseModel.ToString());
                    Console.WriteLine(Result.message);
                    connection.InvokeAsync("UnRegisterTenant", subdomain);
                    connection.StopAsync();
                });

                // The size is measured in MiB: 2,097,152 bytes gives exactly 2.0 and passes, and
                // one byte more is rejected with the size message.
                if ((fileInfo.Length / 1024.0 / 1024.0) <= 2)
                {
                    try
                    {
                        using PuploadService uploadService = new PuploadService();
                        Console.WriteLine(Message.waitingResponse);
                        // Blocks on the upload; the service returns its own failures as JSON, so
                        // this catch gets errors such as a reply that is not valid JSON.
                        ResponseModel responseModel = JsonConvert.DeserializeObject<ResponseModel>(uploadService.UploadPatronDataAsync(pUploadModel).Result);
                        puploadLogging.Response = responseModel.message;
                    }
                    catch (Exception ex)
                    {
                        puploadLogging.Response = ex.Message;
                    }
                }
                else
                {
                    puploadLogging.Response = Message.fileSize;
                }
                Console.WriteLine(puploadLogging.Response);
                logger.Write(puploadLogging);
                // Waits for a key press, and the hub status message can still print during this
                // wait.
                Console.ReadKey();
            }
            else
            {
                Console.WriteLine(Message.usage);
                logger.Write(new PuploadLoggingModel
                {
                    Response = Message.usage
                });
            }
        }

    }
}
