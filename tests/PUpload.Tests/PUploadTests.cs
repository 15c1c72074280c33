using System.Diagnostics;
using System.Text;
using Xunit;

namespace PelraLio.PUpload.Tests
{
    // Starts the stand-in PelraLio server on a free loopback port.
    public class ServerFixture : IDisposable
    {
        public const string ApiKey = "test-key";
        private readonly Process _server;

        public ServerFixture()
        {
            // Port 0 lets the system pick a free port, which is learned below from the server's
            // output.
            _server = Process.Start(new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "PelraLioServer.dll"), "--urls", "http://127.0.0.1:0", "--ApiKey=" + ApiKey])
            {
                RedirectStandardOutput = true
            });
            var port = new TaskCompletionSource<string>();
            _server.OutputDataReceived += (_, e) =>
            {
                if (e.Data?.Contains("Now listening on: ") == true)
                {
                    port.TrySetResult(e.Data.Split(':').Last());
                }
            };
            _server.BeginOutputReadLine();
            Assert.True(port.Task.Wait(TimeSpan.FromMinutes(1)), "the stand-in server did not start");
            Url = "http://localhost:" + port.Task.Result;
        }

        public string Url { get; }

        /// <summary>
        /// Killing the whole process tree also ends anything the dotnet host started.
        /// </summary>
        public void Dispose() => _server.Kill(true);
    }

    public class PUploadTests : IClassFixture<ServerFixture>, IDisposable
    {
        private readonly ServerFixture _server;
        /// <summary>
        /// Each test instance gets a new temporary directory, which serves as HOME for the program.
        /// </summary>
        private readonly string _home = Directory.CreateTempSubdirectory().FullName;
        private readonly string _small;

        public PUploadTests(ServerFixture server)
        {
            _server = server;
            _small = Path.Combine(_home, "patrons.csv");
            File.WriteAllText(_small, "Id,Name\n1,Ann\n2,Bob\n");
        }

        public void Dispose() => Directory.Delete(_home, true);

        private string LogPath => Path.Combine(_home, "Documents", "PuploadResponseLog.csv");

        // Runs the built program in a terminal, as its users do, and presses a key once all of waitFor is printed.
        private string Run(string args, params string[] waitFor)
        {
            // Each argument is single-quoted for the shell that script runs, and since args is
            // split on spaces no argument may contain one.
            var command = "dotnet " + string.Join(" ", args.Split(' ').Prepend(Path.Combine(AppContext.BaseDirectory, "PUpload.dll")).Select(a => $"'{a}'"));
            // script gives the program a pseudo-terminal, with -q for quiet, -e to return the
            // child's exit code, -c for the command and /dev/null to discard the typescript.
            var start = new ProcessStartInfo("script", ["-qec", command, "/dev/null"]) { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["HOME"] = _home;
            using var process = Process.Start(start);
            // After a minute the program is killed, which closes its output and ends the read loop
            // instead of hanging the test.
            using var timeout = new Timer(_ => process.Kill(true), null, TimeSpan.FromMinutes(1), Timeout.InfiniteTimeSpan);
            var output = new StringBuilder();
            var buffer = new char[4096];
            int read;
            // With an empty waitFor, All is true and nothing is read before the key is sent, and
            // Read returns 0 at the end of the output.
            while (!waitFor.All(text => output.ToString().Contains(text)) && (read = process.StandardOutput.Read(buffer)) > 0)
            {
                output.Append(buffer, 0, read);
            }
            try
            {
                process.StandardInput.Write('x');
            }
            catch (IOException)
            {
                // the program ended before it waited for a key
            }
            output.Append(process.StandardOutput.ReadToEnd());
            process.WaitForExit();
            return output.ToString();
        }

        [Fact]
        public void UploadsFileAndPrintsReplyAndPushedStatus()
        {
            const string waiting = "Pupload waiting for the server response.";
            const string reply = "patrons.csv received: 3 rows, template Default.";
            const string status = "patrons.csv: 3 rows imported.";

            var output = Run($"/url:{_server.Url} /file:{_small} /key:{ServerFixture.ApiKey} /template:Default", waiting, reply, status);

            Assert.Contains(waiting, output);
            Assert.Contains(reply, output);
            Assert.Contains(status, output);
            // Row 1 follows the header and ends with the quoted URL, file, template and server
            // reply.
            Assert.EndsWith($"\"{_server.Url}\",\"{_small}\",\"Default\",\"{reply}\"", File.ReadAllLines(LogPath)[1]);
        }

        /// <summary>
        /// The first two cases lack a key and expect the usage text, the second only its start, and
        /// the third has a key but a missing file.
        /// </summary>
        [Theory]
        [InlineData("/url:x /file:nofile", "Usage: /url:{PelraLio URL} /file:{filespec} /key:{API key} /template:{name of custom template}")]
        [InlineData("/url:x /file:nofile /template:t", "Usage: /url:{PelraLio URL}")]
        [InlineData("/url:x /file:nofile /key:k", "File not found")]
        [InlineData("/url:{url} /file:{small} /key:wrong", "Invalid API key.")]
        [InlineData("/url:{url} /file:{big} /key:test-key", "File size exceed limit of 2 MB.")]
        public void RefusesBadInputAndLogsIt(string args, string refusal)
        {
            string big = Path.Combine(_home, "big.csv");
            // 2 × 1024 × 1024 + 1 = 2,097,153 bytes, one byte over the 2 MB limit.
            File.WriteAllBytes(big, new byte[2 * 1024 * 1024 + 1]);

            var output = Run(args.Replace("{url}", _server.Url).Replace("{small}", _small).Replace("{big}", big), refusal);

            Assert.Contains(refusal, output);
            // Refusals are expected to be logged as the newest row.
            Assert.Contains(refusal, File.ReadAllLines(LogPath).Last());
        }

        [Fact]
        public void KeepsOneHeaderAndOneRowEachRun()
        {
            Run("/url:pelralio.example /file:nofile /key:k");
            Run("/url:x /file:nofile");

            var lines = File.ReadAllLines(LogPath);
            // One header plus one row for each of the two runs gives 3 lines.
            Assert.Equal(3, lines.Length);
            Assert.Equal("Datetime (local), URL, File, Template, Response", lines[0]);
            Assert.Contains("\"https://pelralio.example\",\"nofile\"", lines[1]);
        }
    }
}
