/*
 * Runs the game from a console: it builds the scene with SceneBuilder, lets an environment
 * variable replace the server address before Engine.Load, then loops forever, running one engine
 * frame about every 15 ms. A reader thread puts typed lines in a queue, and the loop takes at most
 * one line per pass, so commands act between frames in the order typed. Do turns a command into a
 * button click, a tile tap or a text change. Show reads the same SceneBuilder references back and
 * prints the board, its edge markers, texts and any open popups.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds and loads the scene, runs frames in real time, and turns each typed command
/// into the tap or click a player gives; `show` prints the screen as text.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // UTF-8 output lets the box characters from Tile print as written.
        Console.OutputEncoding = Encoding.UTF8;
        SceneBuilder scene = SceneBuilder.Build();
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        // A missing or empty variable keeps the ServerUrl default; the address is set before
        // Engine.Load, as SceneBuilder.Build asks of inspector values.
        if (!string.IsNullOrEmpty(url)) scene.Server.ServerUrl = url;
        Engine.Load();

        ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        // Console.ReadLine blocks, so it runs on its own thread and frames keep going while no
        // input arrives; as a background thread it does not hold the process open after Main
        // returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            // At end of input, such as a piped file running out, quit is queued so the loop ends
            // instead of idling.
            commands.Enqueue("quit");
        }) { IsBackground = true }.Start();

        DateTime waitUntil = DateTime.MinValue;
        while (true)
        {
            // During a wait no command is taken but frames still run, so timers and animations
            // move on; "wait 2" at time T holds the next command until T plus 2 s.
            if (DateTime.Now >= waitUntil && commands.TryDequeue(out string command))
            {
                Console.WriteLine("> " + command);
                // At most two parts keep the whole rest as the argument: "tap 3 2" gives tap and
                // "3 2", and a name with spaces stays whole.
                string[] words = command.Trim().Split(' ', 2);
                if (words[0] == "quit") return;
                // The seconds are parsed with the invariant culture, so a fraction is written with
                // a dot, as in 0.5.
                if (words[0] == "wait") waitUntil = DateTime.Now.AddSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                else if (words[0] == "show") Console.Write(Show(scene));
                else Do(scene, words[0], words.Length > 1 ? words[1] : "");
            }
            Engine.Frame();
            // The 15 ms sleep plus the frame's own work sets the pace, so at most about 66 passes
            // a second.
            Thread.Sleep(15);
        }
    }

    /// <summary>Gives one typed command as a player's tap, click or typing.</summary>
    public static void Do(SceneBuilder s, string command, string argument)
    {
        // tap and name map to no button and are handled below. For close, the first shown button
        // wins in the order message, username cancel, score, high scores, so a message over the
        // score popup closes first.
        Button button = command switch
        {
            "play" => s.Play,
            "fair" => s.Fair,
            "music" => s.Music,
            "sound" => s.Sound,
            "ok" => s.Username.confirm,
            "cancel" => s.Username.cancelButton,
            "more" => s.VideoAdd.ConfirmButton,
            "nomore" => s.VideoAdd.CancelButton,
            "restart" => s.Restart,
            "close" => new[] { s.MessageClose, s.Username.cancelButton, s.ScoreClose, s.HighscoresClose }.FirstOrDefault(b => b.IsActive()),
            _ => null,
        };
        if (command == "tap")
        {
            // The argument is column then row, numbered from 1 as Show prints them.
            int[] xy = argument.Split(' ').Select(int.Parse).ToArray();
            // AllPipes is null before a round builds the board, which gives no pipe and the same
            // message as an empty cell.
            Pipe pipe = s.Pipes.AllPipes?.FirstOrDefault(p => p.x == xy[0] && p.y == xy[1]);
            // Unity's bool test on the object also treats a destroyed pipe as missing.
            if (pipe) Engine.Tap(pipe.gameObject);
            else Console.WriteLine("no tile there");
        }
        else if (command == "name")
        {
            // Only while the popup and all its parents are active; the text is set directly, as
            // typing would leave it.
            if (s.Username.gameObject.activeInHierarchy) s.Username.Username.text = argument;
            else Console.WriteLine("the name field is not on screen");
        }
        else if (button == null && command != "close") Console.WriteLine("commands: play fair tap X Y music sound name TEXT ok cancel more nomore restart close wait S show quit");
        else if (!Engine.Click(button)) Console.WriteLine(command + ": not on screen");
    }

    /// <summary>The screen as text: the board with its edge markers, texts, popups and buttons.</summary>
    public static string Show(SceneBuilder s)
    {
        StringBuilder text = new StringBuilder();
        // Collected once, so every Edge lookup below searches the same array.
        OutputScript[] markers = s.Pipes.PlayArea.GetComponentsInChildren<OutputScript>();
        string Edge(int x, int y, PositionScreen side)
        {
            // Markers with HasAnimator, the rock blocks SceneBuilder adds beside the side exits,
            // are skipped, so each place reads only its road marker.
            OutputScript road = markers.FirstOrDefault(m => m.x == x && m.y == y && m.OutputPosition == side && !m.HasAnimator);
            if (road == null) return " ";
            if (road.pathType == OutputType.Block) return "X";
            Vector2 at = road.GetComponent<RectTransform>().anchoredPosition;
            // A dash while the marker sits at its startPosition, = once it has moved from there.
            return at.x == road.startPosition.x && at.y == road.startPosition.y ? "-" : "=";
        }
        int columns = s.Settings.Columns, rows = s.Settings.Rows;
        // Each column is five characters wide, as a Tile cell is, and the five leading spaces
        // match the row label, so each marker sits over its column.
        text.Append("     ").AppendJoin("", Enumerable.Range(1, columns).Select(x => $"  {Edge(x, rows, PositionScreen.Top)}  ")).AppendLine("   (top exits: - road, = slid in, X rock)");
        // Rows print top down, so row 1 ends next to the inputs.
        for (int y = rows; y >= 1; y--)
        {
            text.Append($"{y}  {Edge(1, y, PositionScreen.Left)} ");
            for (int x = 1; x <= columns; x++) text.Append(Tile(s.Pipes.AllPipes?.FirstOrDefault(p => p.x == x && p.y == y)));
            text.AppendLine($" {Edge(columns, y, PositionScreen.Right)}");
        }
        // The arrow path matches how SceneBuilder nests it under Road{x}; a sprite named
        // white_arrow prints W and any other r, followed by that column's bottom marker.
        text.Append("     ").AppendJoin("", Enumerable.Range(1, columns).Select(x =>
            $"  {(s.Pipes.PlayArea.transform.Find($"Road{x}/ArrowImageObject/ArrowImage").GetComponent<Image>().sprite.name == "white_arrow" ? "W" : "r")}{Edge(x, 1, PositionScreen.Bottom)} ")).AppendLine();
        text.Append("     ").AppendJoin("", Enumerable.Range(1, columns).Select(x => $"  {x}  ")).AppendLine("   (inputs: W white arrow, r red; [ ] lit, # blocked)");

        text.AppendLine($"score {s.Points.GetComponent<Text>().text}   timer {s.Timer.GetComponent<Text>().text}   time bar {s.Timer.timeBarObject.GetComponent<Image>().fillAmount:0.00}   {s.ExtraTime.text}");
        // The last Text under the time bar, if there is one, is printed as floating text.
        string floating = s.Timer.timeBarObject.GetComponentsInChildren<Text>().LastOrDefault()?.text;
        if (floating != null) text.AppendLine($"time bar float {floating}");
        // Each banner and popup is listed only while its own object is active.
        if (s.NextStage.activeSelf) text.AppendLine("banner: NEXT STAGE");
        if (s.PointsMsg.activeSelf) text.AppendLine("points message: " + s.PointsMsg.GetComponent<Image>().sprite?.name);
        if (s.Tutorial.gameObject.activeSelf)
            text.AppendLine($"tutorial overlay: hand at {s.Tutorial.HandImage.GetComponent<RectTransform>().anchoredPosition}" + (s.Tutorial.Message.activeSelf ? ", message \"" + s.Tutorial.Message.GetComponent<Text>().text + "\"" : ""));
        if (s.Username.gameObject.activeSelf)
            text.AppendLine($"username popup: name \"{s.Username.Username.text}\"" + (s.Username.ErrorMessage.gameObject.activeSelf ? $", error \"{s.Username.ErrorMessage.text}\"" : ""));
        if (s.VideoAdd.gameObject.activeSelf) text.AppendLine($"extra-time offer: \"{s.VideoAdd.Description.text}\" (more / nomore)");
        if (s.Score.gameObject.activeSelf) text.AppendLine($"score popup: {s.Score.ScoreText.text} (restart / close)");
        if (s.Message.gameObject.activeSelf) text.AppendLine($"message: \"{s.Message.MessageText.text}\"");
        text.AppendLine($"music button {s.Music.GetComponent<Image>().sprite?.name}   sound button {s.Sound.GetComponent<Image>().sprite?.name}   tournament button {(s.Fair.IsActive() ? "shown" : "hidden")}");
        text.AppendLine($"minions {s.Pipes.Minions.Count}: " + string.Join(", ", s.Pipes.Minions.Select(m => $"{m.name} from {m.GetComponent<Minion>().spawnPosition}")));
        HighScore list = s.Highscores.LoadedData;
        // Zip pairs names and scores by index and stops at the shorter list.
        if (list?.Names != null) text.AppendLine("high scores: " + string.Join(", ", list.Names.Zip(list.Scores, (n, p) => $"{n} {p}")));
        list = s.Highscores.TournamentData;
        if (list?.Names != null) text.AppendLine("tournament: " + string.Join(", ", list.Names.Zip(list.Scores, (n, p) => $"{n} {p}")));
        return text.ToString();
    }

    // A tile as its open sides (1 top, 2 right, 3 bottom, 4 left) drawn as a box character.
    static string Tile(Pipe pipe)
    {
        // Unity's bool test treats a missing or destroyed pipe as an empty cell.
        if (!pipe) return "  .  ";
        // Only the first MatchBorders entry is drawn; each open side sets bit 1 << side, so sides
        // 1 and 3 give 2 + 8 = 10.
        int sides = pipe.MatchBorders[0].List.Sum(side => 1 << side);
        // Halving drops bit 0, which no side uses, leaving an index from 0 to 15: 10 becomes 5, a
        // vertical line, and all four sides give 30, index 15.
        string shape = " ╵╶└╷│┌├╴┘─┴┐┤┬┼".Substring(sides / 2 % 16, 1);
        // Only full alpha counts as lit, drawn in brackets.
        bool lit = pipe.GetComponent<Image>().color.a == 1;
        return $" {(lit ? "[" : " ")}{shape}{(lit ? "]" : " ")}{(pipe.isBlocked ? "#" : " ")}";
    }
}
