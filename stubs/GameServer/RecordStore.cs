// Stand-in for the replay server that ReplayManager sends to: POST /record/upload (a multipart form
// with the record file, named by the record id), /record/download (recordId: the file back),
// /record/query (recordIds, comma-separated) and /record/list (the fields to match), the last two
// answered with a JSON array of ReplayManager.Info. The records are kept in memory. Each request
// must carry the Basic credentials of ReplayConfig.json (401 otherwise); an unknown id is 404.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using valriren;
using ZenneRex.EasyJson;

namespace GameServerStandIn
{
    public class RecordStore
    {
        private readonly string _authorization;
        private readonly Dictionary<string, ReplayManager.Info> _infos = new Dictionary<string, ReplayManager.Info>();
        private readonly Dictionary<string, byte[]> _records = new Dictionary<string, byte[]>();

        /// <summary>
        /// Without the config file no request is let in.
        /// </summary>
        public RecordStore(string replayConfig)
        {
            if (File.Exists(replayConfig))
            {
                var config = EasyJson.ToObject<ReplayManager.ReplayConfig>(File.ReadAllText(replayConfig));
                _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(config.username + ":" + config.password));
            }
        }

        public void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            byte[] answer = null;
            int status = 401;
            if (_authorization != null && request.Headers["Authorization"] == _authorization)
            {
                byte[] file;
                NameValueCollection form = ReadForm(request.ContentType, body.ToArray(), out file);
                lock (_records)
                {
                    answer = Answer(request.Url.AbsolutePath, form, file);
                }
                status = answer != null ? 200 : 404;
            }
            context.Response.StatusCode = status;
            if (answer != null)
            {
                context.Response.OutputStream.Write(answer, 0, answer.Length);
            }
            context.Response.Close();
        }

        private byte[] Answer(string path, NameValueCollection form, byte[] file)
        {
            byte[] record;
            var infos = new List<ReplayManager.Info>();
            switch (path)
            {
                case "/record/upload":
                    string recordId = form["recordFile"];
                    if (recordId == null || file == null)
                    {
                        return null;
                    }
                    _records[recordId] = file;
                    _infos[recordId] = new ReplayManager.Info
                    {
                        recordId = recordId,
                        deviceId = form["deviceId"],
                        deviceVersion = form["deviceVersion"],
                        gameId = form["gameId"],
                        gameVersion = form["gameVersion"],
                        uploadTime = DateTime.UtcNow,
                    };
                    return new byte[0];
                case "/record/download":
                    return _records.TryGetValue(form["recordId"] ?? "", out record) ? record : null;
                case "/record/query":
                    foreach (string id in (form["recordIds"] ?? "").Split(','))
                    {
                        if (_infos.ContainsKey(id))
                        {
                            infos.Add(_infos[id]);
                        }
                    }
                    break;
                case "/record/list":
                    foreach (ReplayManager.Info info in _infos.Values)
                    {
                        if (Matches(info, form))
                        {
                            infos.Add(info);
                        }
                    }
                    break;
                default:
                    return null;
            }
            return Encoding.UTF8.GetBytes(EasyJson.ToJson(infos));
        }

        /// <summary>
        /// Every field of the form that Info has holds the same value there.
        /// </summary>
        private static bool Matches(ReplayManager.Info info, NameValueCollection form)
        {
            foreach (string key in form.AllKeys)
            {
                var field = typeof(ReplayManager.Info).GetField(key);
                if (field != null && !Equals(field.GetValue(info), form[key]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The fields of a url-encoded or multipart form; a file part's value is its file name,
        /// its bytes go to file.
        /// </summary>
        private static NameValueCollection ReadForm(string contentType, byte[] body, out byte[] file)
        {
            file = null;
            // Latin-1 keeps every byte as one char, so binary parts survive the split.
            string text = Encoding.Latin1.GetString(body);
            if (contentType == null || !contentType.StartsWith("multipart/"))
            {
                return HttpUtility.ParseQueryString(text);
            }
            var form = new NameValueCollection();
            string boundary = "--" + contentType.Split("boundary=")[1].Trim('"');
            foreach (string part in text.Split(boundary))
            {
                int start = part.IndexOf("\r\n\r\n");
                string head = start < 0 ? "" : part.Substring(0, start);
                Match name = Regex.Match(head, ";\\s*name=\"?([^\";\r]*)");
                if (!name.Success)
                {
                    continue;
                }
                // The part ends with the line break before the next boundary.
                byte[] value = Encoding.Latin1.GetBytes(part.Substring(start + 4, part.Length - start - 6));
                Match fileName = Regex.Match(head, ";\\s*filename=\"?([^\";\r]*)");
                if (fileName.Success)
                {
                    form[name.Groups[1].Value] = fileName.Groups[1].Value;
                    file = value;
                }
                else
                {
                    form[name.Groups[1].Value] = Encoding.UTF8.GetString(value);
                }
            }
            return form;
        }
    }
}
