/*
 * Wraps the simulated Unity engine in a text console. The constructor clears the engine, the fake
 * installed-package list and the Social achievements and scores, registers the scene builders,
 * loads StartScreen and runs it until it settles. Run turns one typed command into a button press,
 * a touch pair or the escape key, then runs the settle time and returns Screen. Screen walks the
 * active scene's hierarchy, printing active buttons, texts and images indented by nesting. On
 * Stage it adds a character grid of the board, and it appends any lines taken from HostLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Unity player's part: opens StartScreen, turns typed commands into clicks, touches and the
/// back key, runs frames until things settle and prints the screen.
/// </summary>
public class Host
{
    /// <summary>
    /// Simulated seconds run at startup and after each input command, so the 0.3 s fades and 1 s
    /// clips built in Scenes play out before the screen is read; "wait" runs its own amount
    /// instead.
    /// </summary>
    public const float SettleSeconds = 4f;

    public Host(bool playGames)
    {
        // The engine is reset before anything is registered or loaded, so a second Host does not
        // inherit objects or scenes from the first.
        Engine.Reset();
        AndroidJavaObject.installedPackages.Clear();
        // Whether this package appears installed is the only thing the constructor's flag
        // controls.
        if (playGames) AndroidJavaObject.installedPackages.Add("com.google.android.play.games");
        Social.achievements.Clear();
        Social.scores.Clear();
        Scenes.Register();
        // StartScreen can only be loaded after Register has put its builder in the engine's table.
        Engine.LoadScene("StartScreen");
        Engine.Run(SettleSeconds);
    }

    /// <summary>
    /// Program's loop polls this and stops reading commands once the engine has been asked to quit.
    /// </summary>
    public bool Quit => Engine.quitRequested;

    /// <summary>Runs one command and answers with the screen, or with what was wrong with the command.</summary>
    public string Run(string line)
    {
        // Splitting drops empty entries, so repeated spaces between words are harmless; only the
        // space character separates words.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line returns an empty answer and runs no frames.
        if (words.Length == 0) return "";
        switch (words[0])
        {
            case "click" when words.Length >= 2:
                // The second word is matched as a path suffix, and any further words are joined by
                // single spaces into the label to match. For example, "click OKButton OK" takes
                // the first button whose path ends in "/OKButton" and whose label reads "OK".
                var button = FindButton(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                // No frames are run when nothing matches, so the scene is left as it was.
                if (button == null) return "no active button " + string.Join(" ", words.Skip(1)) + "\n";
                button.Press();
                break;
            case "swipe" when words.Length == 2 && Directions.ContainsKey(words[1]):
                var camera = Camera.main;
                if (camera == null) return "there is no board here";
                // The swipe starts at the board's centre: x = (-4.5 + 1.5) / 2 = -1.5 and y = (3.5
                // - 3.5 + 1) / 2 = 0.5. It then moves 200 screen pixels along the chosen unit
                // vector.
                var from = camera.WorldToScreenPoint(new Vector3((Constants.MIN_POS_X + Constants.MAX_POS_X) / 2, (Constants.MIN_POS_Y + Constants.MAX_POS_Y + 1) / 2, 0));
                Touch(from, (Vector2)from + Directions[words[1]] * 200);
                break;
            case "tap" when words.Length == 3 && int.TryParse(words[1], out var column) && int.TryParse(words[2], out var row):
                if (Camera.main == null) return "there is no board here";
                // Column and row count from the top-left cell. x = -4.5 + column and y = 3.5 -
                // row, so "tap 2 3" touches world (-2.5, 0.5), with the finger lifted where it
                // went down.
                var at = Camera.main.WorldToScreenPoint(new Vector3(Constants.MIN_POS_X + column, Constants.MIN_POS_Y - row, 0));
                Touch(at, at);
                break;
            case "back":
                Input.PressKey("escape");
                break;
            // The invariant culture makes "0.5" parse the same on any machine locale. This branch
            // returns straight away, without the extra settle time.
            case "wait" when words.Length == 2 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds):
                Engine.Run(seconds);
                return Screen();
            case "show":
                return Screen();
            default:
                // Commands whose arguments fail a when-guard also land here, for example "swipe
                // north" or "tap a b".
                return "commands: click PATH [TEXT], swipe up|down|left|right, tap COLUMN ROW, back, wait SECONDS, show, quit";
        }
        Engine.Run(SettleSeconds);
        return Screen();
    }

    /// <summary>
    /// The keys also serve as the list of valid swipe words in the swipe guard.
    /// </summary>
    static readonly Dictionary<string, Vector2> Directions = new Dictionary<string, Vector2>
    {
        ["up"] = new Vector2(0, 1), ["down"] = new Vector2(0, -1), ["left"] = new Vector2(-1, 0), ["right"] = new Vector2(1, 0)
    };

    /// <summary>A finger down on one frame and up on the next.</summary>
    static void Touch(Vector2 from, Vector2 to)
    {
        // The finger goes down on one engine step and comes up in the next input, which is
        // processed by the settle run that follows in Run.
        Input.Feed(from, TouchPhase.Began);
        Engine.Step();
        Input.Feed(to, TouchPhase.Ended);
    }

    /// <summary>
    /// Joins names from the root down, for example "Canvas/MusicCreditsPanel/CloseButton", which
    /// FindButton compares against a suffix.
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>
    /// Null when the button has no Text in itself or its children, so such a button only matches a
    /// click given without text.
    /// </summary>
    static string LabelOf(Button button) => button.GetComponentInChildren<Text>()?.text;

    /// <summary>The first active button whose path ends with the given one, and whose label is the given text.</summary>
    public static Button FindButton(string path, string text = null) =>
        UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b =>
            (PathOf(b.transform) == path || PathOf(b.transform).EndsWith("/" + path)) && (text == null || LabelOf(b) == text));

    public string Screen()
    {
        var screen = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        // Each root gets a fresh set of button labels, so a Text is only hidden as a label within
        // the same root's tree.
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Describe(root.transform, 0, screen, new HashSet<Text>());
        Board(screen);
        var log = HostLog.Take();
        if (log.Count > 0) screen.Append("log:\n").Append(string.Concat(log.Select(l => "  " + l + "\n")));
        return screen.ToString();
    }

    /// <summary>
    /// White prints nothing, so default-coloured text stays terse; alpha is ignored in the test.
    /// </summary>
    static string ColourOf(Graphic g) => g.color.r == 1 && g.color.g == 1 && g.color.b == 1 ? "" : " " + g.color;

    static void Describe(Transform t, int depth, StringBuilder screen, HashSet<Text> labels)
    {
        var go = t.gameObject;
        // An inactive object hides its whole subtree, which is why closed panels vanish from the
        // screen.
        if (!go.activeSelf) return;
        var button = go.GetComponent<Button>();
        var text = go.GetComponent<Text>();
        var image = go.GetComponent<Image>();
        string line = null;
        if (button != null)
        {
            var label = button.GetComponentInChildren<Text>();
            if (label != null) labels.Add(label);
            // The button line shows the name and its label, with newlines shown as " / ". It adds
            // "(locked)" when the button is not interactable, and the sprite name when there is
            // one.
            line = "[" + go.name + (string.IsNullOrEmpty(label?.text) ? "" : ": " + label.text.Replace("\n", " / ")) + "]"
                   + (button.interactable ? "" : " (locked)") + (image?.sprite != null ? " " + image.sprite.name : "");
        }
        else if (text != null && !labels.Contains(text) && text.text.Length > 0)
            line = go.name + ": " + text.text.Replace("\n", "\n" + new string(' ', 2 * depth + go.name.Length + 2)) + ColourOf(text);
        else if (image != null && (image.sprite != null || ColourOf(image).Length > 0 && image.color.a > 0))
            line = go.name + ":" + (image.sprite != null ? " " + image.sprite.name : "") + ColourOf(image);
        if (line != null) screen.Append(new string(' ', 2 * depth)).Append(line).Append('\n');
        // Depth grows only under a printed line, so silent containers add no indentation.
        foreach (Transform child in t) Describe(child, line != null ? depth + 1 : depth, screen, labels);
    }

    /// <summary>The board on Stage: P player, B block (with its counter, or r/g/b), W wall, O hole, S slot, H highlight, M mud.</summary>
    static void Board(StringBuilder screen)
    {
        // The grid is printed only on Stage, once a GameManager exists and its board has tiles.
        if (SceneManager.GetActiveScene().name != "Stage" || GameManager.instance == null || GameManager.instance.getBoardManager().getTiles() == null) return;
        var board = GameManager.instance.getBoardManager();
        // Dimension 0 is rows and dimension 1 is columns, matching the cells[y, x] indexing below.
        int rows = board.getTiles().GetLength(0), columns = board.getTiles().GetLength(1);
        var cells = new string[rows, columns];
        void Put(Component c, string mark)
        {
            var cell = UnityConverter.fromWorldToMatrix(c.transform.position.x, c.transform.position.y);
            int x = Mathf.RoundToInt(cell.x), y = Mathf.RoundToInt(cell.y);
            // Positions are rounded to the nearest cell, and anything outside the grid is dropped.
            // The first mark placed in a cell wins, so the order of the loops below is the
            // priority: a player on a slot shows P, and a block over mud shows B.
            if (x >= 0 && y >= 0 && x < columns && y < rows && cells[y, x] == null) cells[y, x] = mark;
        }
        foreach (var p in UnityEngine.Object.FindObjectsOfType<Player>()) Put(p, "P");
        foreach (var b in UnityEngine.Object.FindObjectsOfType<Block>())
            Put(b, "B" + (board.getGameMode() == Constants.GAME_MODE_RGB ? "rgb"[((b.counter % 3) + 3) % 3].ToString() : b.counter == Block.NO_COUNTER ? "" : b.counter.ToString()));
        foreach (var w in UnityEngine.Object.FindObjectsOfType<Wall>()) Put(w, "W");
        // Holes and mud carry no script of their own, so they are found by renderer name prefix.
        foreach (var r in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name.StartsWith("Hole"))) Put(r, "O");
        foreach (var s in UnityEngine.Object.FindObjectsOfType<Slot>()) Put(s, "S");
        foreach (var h in UnityEngine.Object.FindObjectsOfType<Highlight>()) Put(h, "H");
        foreach (var r in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name.StartsWith("Mud"))) Put(r, "M");
        // Each cell is padded to three characters and row numbers to two, so the column header
        // lines up over the cells.
        screen.Append("board:\n    " + string.Concat(Enumerable.Range(0, columns).Select(c => c.ToString().PadRight(3))).TrimEnd() + "\n");
        for (int y = 0; y < rows; y++)
            screen.Append(y.ToString().PadLeft(2) + "  " + string.Concat(Enumerable.Range(0, columns).Select(x => (cells[y, x] ?? ".").PadRight(3))).TrimEnd() + "\n");
    }
}
