/*
 * Drives the analytics client end to end against a TcpListener on the loopback address. ServeOne
 * accepts one HTTP request, parses its start line, headers and body, and answers 200 with a
 * PutRecord result. The first test then rebuilds the signature version 4 signature from the parsed
 * request and compares it with the Authorization header. The second checks that AnalyticsEvent.Get
 * returns null for events below the level set on AnalyticsContext. The third packs records through
 * AnalyticsDataCache under a byte limit and restores unsent ones from its cache file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using valriren;
using Xunit;
using ZenneRex.DataAnalytics.Client;
using ZenneRex.DataAnalytics.EventModel;
using ZenneRex.DataManager;

namespace valriren.Tests
{
    /// <summary>
    /// The job "data analytics": an event collected through the event model reaches a Firehose
    /// listener on 127.0.0.1 as a PutRecord signed with signature version 4.
    /// </summary>
    [Collection("Engine")]
    public class DataAnalyticsTests
    {
        private const string AccessKey = "AKIDTESTVALRIREN";
        private const string SecretKey = "analytics-test-secret";

        /// <summary>
        /// Header names are matched case-insensitively, so lookups such as "content-length" work
        /// whatever case the client sends.
        /// </summary>
        private sealed class Request
        {
            public string Method;
            public string Path;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public byte[] Body;
        }

        /// <summary>
        /// Accepts one connection, reads one request and answers 200 with a PutRecord result.
        /// </summary>
        private static Request ServeOne(TcpListener listener)
        {
            // The ten-second bound turns a request that never comes into a failed assertion
            // instead of a hung test.
            var accept = listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(TimeSpan.FromSeconds(10)), "no request reached the listener");
            using (TcpClient client = accept.Result)
            {
                NetworkStream stream = client.GetStream();
                var head = new StringBuilder();
                // The head is read one byte at a time up to the blank line, so no body byte is
                // consumed here; each byte is cast to a char, which is exact only for ASCII
                // headers.
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    head.Append((char)stream.ReadByte());
                }
                var request = new Request();
                // The first line is "METHOD PATH VERSION"; every later line is "Name: value",
                // split at its first colon so values that contain colons stay whole.
                string[] lines = head.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
                string[] start = lines[0].Split(' ');
                request.Method = start[0];
                request.Path = start[1];
                for (int i = 1; i < lines.Length; i++)
                {
                    int colon = lines[i].IndexOf(':');
                    request.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                }
                // The body length comes only from Content-Length; a request without that header
                // fails here with a missing key.
                request.Body = new byte[int.Parse(request.Headers["content-length"])];
                // Read may return fewer bytes than asked for, so the loop continues until the
                // whole body is in.
                for (int read = 0; read < request.Body.Length;)
                {
                    read += stream.Read(request.Body, read, request.Body.Length - read);
                }

                // The reply carries its own Content-Length, so the client can finish reading the
                // response without the connection closing.
                byte[] content = Encoding.UTF8.GetBytes("{\"RecordId\":\"1\"}");
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/x-amz-json-1.1\r\nContent-Length: "
                    + content.Length + "\r\n\r\n");
                stream.Write(reply, 0, reply.Length);
                stream.Write(content, 0, content.Length);
                stream.Flush();
                return request;
            }
        }

        /// <summary>
        /// Signature version 4 uses lowercase hexadecimal for hashes and the signature.
        /// </summary>
        private static string Hex(byte[] data)
        {
            return Convert.ToHexString(data).ToLowerInvariant();
        }

        private static byte[] Hmac(byte[] key, string data)
        {
            return HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(data));
        }

        [Fact]
        public void CollectedEventIsSentAsSignedFirehosePutRecord()
        {
            // A fresh folder per test keeps resources and persistent data apart from other runs.
            string folder = Path.Combine(Path.GetTempPath(), "valriren-analytics-" + Guid.NewGuid().ToString("N"));
            EngineHost.Configure(Path.Combine(folder, "Resources"), Path.Combine(folder, "persistent"));

            // Port 0 lets the system choose a free port, which the config's ServiceUri then names.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;

            // The service settings, read as the game reads its config files.
            AmazonKinesisFirehoseConfig config = LocalDataReader.ReadJsonByString<AmazonKinesisFirehoseConfig>(
                "{\"Credential\":{\"AccessKey\":\"" + AccessKey + "\",\"SecretKey\":\"" + SecretKey + "\",\"ServiceName\":\"firehose\",\"Region\":\"us-east-1\"},"
                + "\"ServiceUri\":\"http://127.0.0.1:" + port + "/\",\"ServiceVersion\":\"Firehose_20150804\","
                + "\"StreamName\":\"valriren-analytics\",\"MaxDataSize\":4096}");

            // No Cognito identity: the credential of the config signs.
            AnalyticsServiceAgent agent = AnalyticsServiceStarter.Start(AnalyticsEventLevel.Normal, 10, 50, 2000, config, null);
            // Declared outside the try so the request stays usable after the finally block has
            // stopped the agent and the listener.
            Request request;
            try
            {
                // Get returns null when the event's level is below the configured one, so the
                // NotNull check also proves ButtonClick is collected at the Normal level.
                ButtonClickEvent click = AnalyticsEvent.Get(AnalyticsEventType.ButtonClick) as ButtonClickEvent;
                Assert.NotNull(click);
                click.Collect(ButtonClickEvent.Category.SkipDialog);
                // Blocks until the agent sends the collected event.
                request = ServeOne(listener);
            }
            finally
            {
                // Cleanup runs even when no request arrives, so the agent and the listener never
                // outlive the test.
                agent.Stop();
                listener.Stop();
                Directory.Delete(folder, true);
            }

            // A PutRecord (POST) of the stream whose record holds the event.
            Assert.Equal("POST", request.Method);
            // Firehose names the operation in the x-amz-target header as the service version and
            // the action joined by a dot.
            Assert.Equal("Firehose_20150804.PutRecord", request.Headers["x-amz-target"]);
            using (JsonDocument body = JsonDocument.Parse(request.Body))
            {
                Assert.Equal("valriren-analytics", body.RootElement.GetProperty("DeliveryStreamName").GetString());
                // The record's Data is base64 inside the JSON body; the decoded record ends in a
                // newline, as the cache test's packages show, and is trimmed before parsing.
                string data = Encoding.UTF8.GetString(Convert.FromBase64String(
                    body.RootElement.GetProperty("Record").GetProperty("Data").GetString()));
                using (JsonDocument record = JsonDocument.Parse(data.TrimEnd('\n')))
                {
                    Assert.Equal("ButtonClick", record.RootElement.GetProperty("Event").GetString());
                    Assert.Equal("SkipDialog", record.RootElement.GetProperty("Category").GetString());
                }
            }

            // The signature checks out against the key (signature version 4).
            Match auth = Regex.Match(request.Headers["authorization"],
                @"^AWS4-HMAC-SHA256 Credential=([^/]+)/([^,]+), SignedHeaders=([^,\s]+), Signature=([0-9a-f]{64})$");
            Assert.True(auth.Success, request.Headers["authorization"]);
            Assert.Equal(AccessKey, auth.Groups[1].Value);
            string scope = auth.Groups[2].Value;
            string signedHeaders = auth.Groups[3].Value;
            string amzDate = request.Headers["x-amz-date"];
            // The scope's date is the first eight characters of x-amz-date (the day part),
            // followed by region, service and the fixed terminator.
            Assert.Equal(amzDate.Substring(0, 8) + "/us-east-1/firehose/aws4_request", scope);

            var canonical = new StringBuilder();
            // Canonical request: method, path, then an empty line for the empty query string.
            canonical.Append(request.Method).Append('\n').Append(request.Path).Append('\n').Append('\n');
            foreach (string name in signedHeaders.Split(';'))
            {
                // Only the headers listed in SignedHeaders enter, in that order, with the trimmed
                // values ServeOne stored.
                canonical.Append(name).Append(':').Append(request.Headers[name]).Append('\n');
            }
            // A blank line closes the header block, then the signed header list and the hex
            // SHA-256 of the exact body bytes.
            canonical.Append('\n').Append(signedHeaders).Append('\n').Append(Hex(SHA256.HashData(request.Body)));
            string stringToSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n"
                + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonical.ToString())));
            // The signing key is derived by chaining HMAC-SHA256: the secret prefixed with "AWS4"
            // keys the date, whose result keys the region, then the service, then "aws4_request".
            byte[] key = Hmac(Encoding.UTF8.GetBytes("AWS4" + SecretKey), amzDate.Substring(0, 8));
            key = Hmac(key, "us-east-1");
            key = Hmac(key, "firehose");
            key = Hmac(key, "aws4_request");
            // Any change to the body, a signed header, the path or the scope yields a different
            // signature here.
            Assert.Equal(Hex(Hmac(key, stringToSign)), auth.Groups[4].Value);
        }
            [Fact]
        public void EventsBelowTheConfiguredLevelAreNotCollected()
        {
            string folder = Path.Combine(Path.GetTempPath(), "valriren-analytics-" + Guid.NewGuid().ToString("N"));
            EngineHost.Configure(Path.Combine(folder, "Resources"), Path.Combine(folder, "persistent"));
            // The level lives on the shared AnalyticsContext instance, so it is saved and restored
            // in finally to leave other tests unaffected.
            AnalyticsEventLevel level = AnalyticsContext.Instance.EventLevel;
            try
            {
                // At Important, ButtonClick falls below the level and is refused, while
                // PlayerSkillUse is still created.
                AnalyticsContext.Instance.EventLevel = AnalyticsEventLevel.Important;
                Assert.Null(AnalyticsEvent.Get(AnalyticsEventType.ButtonClick));
                Assert.IsType<PlayerSkillUseEvent>(AnalyticsEvent.Get(AnalyticsEventType.PlayerSkillUse));

                // None refuses even PlayerSkillUse.
                AnalyticsContext.Instance.EventLevel = AnalyticsEventLevel.None;
                Assert.Null(AnalyticsEvent.Get(AnalyticsEventType.PlayerSkillUse));
            }
            finally
            {
                AnalyticsContext.Instance.EventLevel = level;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UnsentRecordsArePackedWithinTheSizeAndKeptAcrossRestarts()
        {
            string file = Path.Combine(Path.GetTempPath(), "valriren-analytics-" + Guid.NewGuid().ToString("N"), "cache");
            var cache = new AnalyticsDataCache(file);
            // 24 bytes per package: "{"n":"first record"}" plus its newline is 21 bytes and
            // "{"n":"second"}" plus newline is 15; together they make 36, so each gets a package
            // of its own.
            cache.InitPackage(24);
            cache.AddRecord("{\"n\":\"first record\"}");
            cache.AddRecord("{\"n\":\"second\"}");
            // This record is 41 bytes before its newline, more than a package can hold, so it
            // appears in no package.
            cache.AddRecord("{\"n\":\"a record too long for one package\"}");
            List<byte[]> packages = cache.BuildPackage();
            Assert.Equal(new[] { "{\"n\":\"first record\"}\n", "{\"n\":\"second\"}\n" },
                packages.ConvertAll(p => Encoding.UTF8.GetString(p)).ToArray());

            // The assertions below expect removing the first package from this list to drop its
            // record from what is saved, standing for a package that was sent.
            packages.RemoveAt(0);
            cache.AddRecord("{\"n\":\"third\"}");
            cache.SaveToCacheFile();

            var restarted = new AnalyticsDataCache(file);
            // With 64 bytes the two restored records (15 and 14 bytes) fit into one package.
            restarted.InitPackage(64);
            restarted.LoadFromCacheFile();
            Assert.Equal("{\"n\":\"second\"}\n{\"n\":\"third\"}\n", Encoding.UTF8.GetString(restarted.BuildPackage()[0]));
            // Loading consumes the cache file, so a later restart does not read the same records a
            // second time.
            Assert.False(File.Exists(file));
            Directory.Delete(Path.GetDirectoryName(file), true);
        }
    }
}
