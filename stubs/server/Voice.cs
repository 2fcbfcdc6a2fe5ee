// Part of the stand-in for the game's servers: the YunVa voice chat service's channel host (yunva.example),
// reached through http_proxy like the other hosts; the YunvaIM stand-in talks to it. Users join and leave
// channels by name (the wildcard); a voice message sent to a channel is kept with its file and held for every
// member, the sender included, until they fetch it.
//   POST /login, /logout   uid, wildcard (one or more)
//   POST /send             uid, wildcard, duration (ms), expand, file (base64)  -> {url}
//   POST /fetch            uid  -> [{uid, url, duration, expand}] held for the user, then no longer held
//   GET  /file/<n>         the message's file (its url)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

public class VoiceChannel
{
    public const string Host = "yunva.example";
    public readonly object Sync = new object();
    public readonly Dictionary<string, List<object>> Held = new Dictionary<string, List<object>>();   // uid -> messages not yet fetched
    readonly Dictionary<string, HashSet<string>> members = new Dictionary<string, HashSet<string>>();  // wildcard -> uids
    readonly List<byte[]> files = new List<byte[]>();

    public object Answer(string path, NameValueCollection form)
    {
        string uid = form["uid"];
        string[] wildcards = form.GetValues("wildcard") ?? new string[0];
        lock (Sync)
        {
            switch (path)
            {
                case "/login":
                    foreach (string w in wildcards)
                    {
                        if (!members.ContainsKey(w))
                        {
                            members[w] = new HashSet<string>();
                        }
                        members[w].Add(uid);
                    }
                    return new { result = 0 };
                case "/logout":
                    foreach (string w in wildcards)
                    {
                        if (members.ContainsKey(w))
                        {
                            members[w].Remove(uid);
                        }
                    }
                    return new { result = 0 };
                case "/send":
                    return Send(uid, wildcards.FirstOrDefault() ?? string.Empty, form);
                case "/fetch":
                    List<object> held;
                    if (!Held.Remove(uid, out held))
                    {
                        held = new List<object>();
                    }
                    return held;
            }
            int n;
            if (path.StartsWith("/file/") && int.TryParse(path.Substring(6), out n) && n >= 0 && n < files.Count)
            {
                return files[n];
            }
            return null;
        }
    }

    object Send(string uid, string wildcard, NameValueCollection form)
    {
        string url = string.Format("http://{0}/file/{1}", Host, files.Count);
        files.Add(Convert.FromBase64String(form["file"] ?? string.Empty));
        object message = new { uid = uid, url = url, duration = int.Parse(form["duration"] ?? "0"), expand = form["expand"] ?? string.Empty };
        HashSet<string> to;
        members.TryGetValue(wildcard, out to);
        foreach (string member in to ?? new HashSet<string>())
        {
            if (!Held.ContainsKey(member))
            {
                Held[member] = new List<object>();
            }
            Held[member].Add(message);
        }
        return new { url = url };
    }
}
