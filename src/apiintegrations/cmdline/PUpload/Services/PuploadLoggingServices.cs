/*
 * Adds one timestamped, quoted CSV row per call to a log file in the user's Documents folder, and
 * writes a header line first when the file does not exist yet.
 */
using PelraLio.PUpload.Models;
using System;
using System.IO;
using System.Text;

namespace PelraLio.PUpload.Services
{
    public class PuploadLoggingServices
    {        
        private readonly string _fileName = "PuploadResponseLog.csv";

        public void Write(PuploadLoggingModel log)
        {
            // create the Documents directory if it does not exist
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify);
            // DoNotVerify returns the path even when the folder is missing, so the folder is
            // created here before writing.
            if (!Directory.Exists(documentsPath))
            {
                Directory.CreateDirectory(documentsPath);
            }
            string finalPath = Path.Combine(documentsPath, _fileName);
            StringBuilder logText = new StringBuilder();
            // An existing file gets only the new row, so the header is written just once, together
            // with the first row.
            if (File.Exists(finalPath))
            {
                // The timestamp uses local time in 24-hour form, and a null field becomes an empty
                // quoted value.
                logText.AppendLine("\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\",\""
                    + log.URL + "\",\"" + log.File + "\",\"" + log.Template + "\",\"" + log.Response + "\"");
                File.AppendAllText(finalPath, logText.ToString());
            }
            else
            {
                logText.AppendLine("Datetime (local), URL, File, Template, Response");
                logText.AppendLine("\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\",\""
                    + log.URL + "\",\"" + log.File + "\",\"" + log.Template + "\",\"" + log.Response + "\"");
                File.WriteAllText(finalPath, logText.ToString());
            }
        }
    }
}
