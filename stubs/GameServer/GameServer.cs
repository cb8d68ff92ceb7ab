// A plain stand-in for the game's own server, which cannot be had here: it answers the game's
// form posts from memory (accounts, names, best scores, tournament scores, stats) and forgets all
// when it stops.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public class GameServer
{
    class Account { public string username = "", platform = "", platformUserId = ""; }

    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, int> codes;
    readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();   // by uuid
    readonly Dictionary<string, int> scores = new Dictionary<string, int>();             // by username
    readonly Dictionary<string, int> tournamentScores = new Dictionary<string, int>();   // by username
    readonly Dictionary<string, string> stats = new Dictionary<string, string>();        // by username
    public readonly int Port;

    public GameServer(int port, IDictionary<string, int> codes)
    {
        Port = port;
        this.codes = new Dictionary<string, int>(codes ?? new Dictionary<string, int>());
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(Loop) { IsBackground = true }.Start();
    }

    public void Stop() => listener.Close();

    // One call at a time, so the tables need no locks.
    void Loop()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }   // stopped
            try { Handle(context); }
            catch (Exception ex) { Console.WriteLine("error: " + ex.Message); context.Response.Abort(); }
        }
    }

    void Handle(HttpListenerContext context)
    {
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        var form = System.Web.HttpUtility.ParseQueryString(body);
        string function = form["function"] ?? "", uuid = form["uuid"] ?? "", username = form["username"] ?? "";
        string a = form["a"] ?? "", b = form["b"] ?? "";
        int status = 200;
        object answer;
        accounts.TryGetValue(uuid, out Account mine);

        switch (function)
        {
            case "CheckAccount":
                Account account = b != "" ? accounts.Values.FirstOrDefault(x => x.platformUserId == b) : null;
                account = account ?? mine ?? new Account();
                account.platform = a;
                account.platformUserId = b;
                accounts[uuid] = account;
                answer = new { ok = true, username = account.username, platform = account.platform, platformUserId = account.platformUserId };
                break;
            case "CheckUsername2":
                if (accounts.Values.Any(x => x != mine && string.Equals(x.username, a, StringComparison.OrdinalIgnoreCase)))
                {
                    answer = new { ok = false, error = "Username is already taken!" };
                    break;
                }
                if (mine == null) accounts[uuid] = mine = new Account();
                mine.username = a;
                answer = new { ok = true, username = a };
                break;
            case "UpdateHighscore2":
                if (username == "" || !accounts.Values.Any(x => x.username == username))
                {
                    answer = new { ok = false, error = "No username" };
                    break;
                }
                Dictionary<string, int> table = b == "" ? scores : tournamentScores;
                int.TryParse(a, out int score);
                table[username] = Math.Max(score, table.GetValueOrDefault(username, int.MinValue));
                answer = new { ok = true };
                break;
            case "UpdateSpojeniPuteviStats2":
                stats[username] = a;
                answer = new { ok = true };
                break;
            case "GetHighScore":
            case "GetTournamentHighScore":
                var top = (function == "GetHighScore" ? scores : tournamentScores).OrderByDescending(x => x.Value).Take(10).ToList();
                answer = new { Names = top.Select(x => x.Key).ToList(), Scores = top.Select(x => x.Value).ToList() };
                break;
            case "CheckVerificationCode":
                answer = codes.TryGetValue(a, out int id) ? new { ok = true, tournamentId = id } : (object)new { ok = false, error = "Invalid code" };
                break;
            default:
                status = 400;
                answer = new { ok = false, error = "Unknown function" };
                break;
        }

        string json = JsonSerializer.Serialize(answer);
        Console.WriteLine(function + " uuid=" + uuid + " username=" + username + " a=" + a + " b=" + b + " -> " + status + " " + json);
        byte[] bytes = Encoding.UTF8.GetBytes(json);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
