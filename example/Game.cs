// The host's part, in place of Unity: it builds the scene that the Unity scene file would hold, plays it,
// clicks as a pointer would and shows the screen as text.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Game
{
    /// <summary>
    /// Game time run after the scene loads and after each command: enough for a move and a clearing to finish.
    /// </summary>
    public const float FRAMESECONDS = 4f;
    const float CELL = 40f;

    /// <summary>
    /// Root of everything built here; Scene.Load takes it as the scene's one root, so only objects
    /// under it get Awake and frames.
    /// </summary>
    private readonly GameObject _canvas = new GameObject("Canvas", typeof(RectTransform));

    public Game()
    {
        Main = Node("MainControllor", _canvas, typeof(MainControllor)).GetComponent<MainControllor>();
        // Eight ball sprites named 1 to 8; Board reads a ball's colour by parsing its sprite name,
        // so these names must stay plain numbers.
        Main.BallSprite = Enumerable.Range(1, 8).Select(colour => new Sprite { name = $"{colour}" }).ToArray();
        Sprite hyline = new Sprite { name = "Hyline" };
        Sprite cursorRed = new Sprite { name = "CursorRed" };
        Sprite cursorBlue = new Sprite { name = "CursorBlue" };
        Main.PosTFM = Node("PosTFM", _canvas).transform;
        // Cells are created in index order under PosTFM, so PosTFM.GetChild(n) is cell n and is
        // named n, which Click and Board rely on.
        for (int n = 0; n < 81; n++)
        {
            ClickButton cell = Node($"{n}", Main.PosTFM.gameObject, typeof(Button), typeof(Image), typeof(ClickButton)).GetComponent<ClickButton>();
            // Column n % 9 and row n / 9, with rows going down as negative y: cell 10 gets (40,
            // -40) and cell 80 gets (320, -320).
            cell.transform.localPosition = new Vector3(n % 9 * CELL, -(n / 9) * CELL, 0f);
            // Every cell starts showing Hyline; Screen tells cursors apart only by the names
            // CursorRed and CursorBlue on this image.
            cell.GetComponent<Image>().sprite = hyline;
            cell.MCScript = Main;
            cell.Hyline = hyline;
            cell.CursorRed = cursorRed;
            cell.CursorBlue = cursorBlue;
        }
        Main.BallsTFM = Node("BallsTFM", _canvas).transform;
        Main.HeighScoreName = Control<Text>("HeighScoreName", _canvas);
        Main.HeighScore = Control<Text>("HeighScore", _canvas);
        Main.ScoreName = Control<Text>("ScoreName", _canvas);
        Main.Score = Control<Text>("Score", _canvas);
        Main.NextBall = Enumerable.Range(0, 4).Select(i => Node($"NextBall{i}", _canvas, typeof(Image), typeof(Ball)).GetComponent<Ball>()).ToArray();
        ToggleGroup clickMode = Control<ToggleGroup>("ClickMode", _canvas);
        Main.SignleClick = Control<Toggle>("SignleClick", _canvas, clickMode);
        Main.DoubleClick = Control<Toggle>("DoubleClick", _canvas, clickMode);
        Main.NewGame = Control<Button>("NewGame", _canvas);
        Main.SetGame = Control<Button>("SetGame", _canvas);
        Main.QuitGame = Control<Button>("QuitGame", _canvas);

        Main.Mask = Node("Mask", _canvas);
        Main.NewGameObj = Node("NewGameObj", Main.Mask);
        Main.NameInput = Control<InputField>("NameInput", Main.NewGameObj);
        ToggleGroup level = Control<ToggleGroup>("Level", Main.NewGameObj);
        Main.EasyLevel = Control<Toggle>("EasyLevel", Main.NewGameObj, level);
        Main.NomalLevel = Control<Toggle>("NomalLevel", Main.NewGameObj, level);
        Main.HardLevel = Control<Toggle>("HardLevel", Main.NewGameObj, level);
        Main.StartBtn = Control<Button>("StartBtn", Main.NewGameObj);
        Main.CancelBtn = Control<Button>("CancelBtn", Main.NewGameObj);
        Main.SetGameObj = Node("SetGameObj", Main.Mask);
        Main.BGM = Control<Toggle>("BGM", Main.SetGameObj);
        Main.BGS = Control<Toggle>("BGS", Main.SetGameObj);
        ToggleGroup speed = Control<ToggleGroup>("Speed", Main.SetGameObj);
        Main.SlowSpeed = Control<Toggle>("SlowSpeed", Main.SetGameObj, speed);
        Main.NomalSpeed = Control<Toggle>("NomalSpeed", Main.SetGameObj, speed);
        Main.FastSpeed = Control<Toggle>("FastSpeed", Main.SetGameObj, speed);
        Main.CloseBtn = Control<Button>("CloseBtn", Main.SetGameObj);
        // Hidden before Scene.Load, so Load awakens nothing under the mask; those components get
        // Awake in the first frame after they are shown.
        Main.Mask.SetActive(false);
        Main.NewGameObj.SetActive(false);
        Main.SetGameObj.SetActive(false);
        // Set before Scene.Load, so listeners that the scripts add in Awake or Start do not hear
        // these first values; turning on one toggle of a group turns the others off.
        foreach (Toggle toggle in new[] { Main.SignleClick, Main.EasyLevel, Main.SlowSpeed, Main.BGM, Main.BGS })
            toggle.isOn = true;

        // Kept outside the canvas so the template itself never gets Awake or frames; each
        // Instantiate copy joins the scene as a root of its own.
        Main.BallPrefab = new GameObject("BallPrefab", typeof(RectTransform), typeof(Image), typeof(Ball));
        ((RectTransform)Main.BallPrefab.transform).sizeDelta = new Vector2(CELL, CELL);

        // Shares its name with the BGM toggle; Find goes depth first in creation order and reaches
        // Mask, made earlier, first, so "click BGM" hits the toggle.
        Sound = Node("BGM", _canvas, typeof(BGM)).GetComponent<BGM>();
        Sound.MCScript = Main;
        Sound.EFS = Sound.gameObject.AddComponent<AudioSource>();
        Sound.BGMusic = Sound.gameObject.AddComponent<AudioSource>();
        // The clip is set before Scene.Load, so this source's Awake starts the music, while EFS
        // has no clip and stays silent until played.
        Sound.BGMusic.clip = new AudioClip { name = "Music" };
        Sound.Eliminate = new AudioClip { name = "Eliminate" };
        Main.BGMScript = Sound;

        // Application.Quit only raises this event; the flag lets the command loop stop after the
        // command that quit.
        Application.quitting += () => Quitted = true;
        Scene.Load(_canvas);
        Scene.Run(FRAMESECONDS);
    }

    public MainControllor Main { get; }

    public BGM Sound { get; }

    public bool Quitted { get; private set; }

    /// <summary>
    /// Clicks board cell 0 to 80, or the button or toggle of that name, as a pointer would:
    /// only what is on screen and not behind the mask; then runs the frames.
    /// </summary>
    public void Click(string target)
    {
        // Only 0 to 80 picks a cell by index; any other text, numbers such as 81 included, is
        // searched by name from the canvas.
        Transform found = int.TryParse(target, out int n) && n >= 0 && n < 81 ? Main.PosTFM.GetChild(n) : Find(_canvas.transform, target);
        Selectable control = found?.GetComponent<Selectable>();
        // A missing name or an object without a Button or Toggle gives null and counts as not on
        // screen; activeInHierarchy also refuses controls in a hidden panel, and while the mask is
        // shown only controls under it can be clicked.
        if (control == null || !control.gameObject.activeInHierarchy)
            Console.WriteLine($"No {target} on screen.");
        else if (Main.Mask.activeSelf && !control.transform.IsChildOf(Main.Mask.transform))
            Console.WriteLine($"{target} is behind the mask.");
        else
        {
            try
            {
                control.OnPointerClick();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        // Frames run even when the click was refused, so timed work keeps advancing with each
        // command.
        Scene.Run(FRAMESECONDS);
    }

    /// <summary>
    /// Types text into the name field in place of what it held, then runs the frames.
    /// </summary>
    public void Type(string text)
    {
        if (Main.NameInput.gameObject.activeInHierarchy)
            Main.NameInput.text = text;
        else
            Console.WriteLine("No NameInput on screen.");
        Scene.Run(FRAMESECONDS);
    }

    /// <summary>
    /// The colour (1 to 8) of the ball on each board cell, 0 for none.
    /// </summary>
    public int[] Board()
    {
        int[] board = new int[81];
        // Each ball is matched to the cell with exactly its x and y; a ball not exactly on a cell
        // is left out, and when two share a cell the later child wins.
        for (int i = 0; i < Main.BallsTFM.childCount; i++)
        {
            Transform ball = Main.BallsTFM.GetChild(i);
            for (int n = 0; n < 81; n++)
            {
                Vector3 cell = Main.PosTFM.GetChild(n).localPosition;
                if (cell.x == ball.localPosition.x && cell.y == ball.localPosition.y)
                    board[n] = int.Parse(ball.GetComponent<Image>().sprite.name);
            }
        }
        return board;
    }

    /// <summary>
    /// The screen as text: scores, next balls, the board with its cursors, the controls, whether music is heard, and the sounds that played since the last look.
    /// </summary>
    public string Screen()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine($"High score: {Main.HeighScoreName.text} {Main.HeighScore.text}    Player: {Main.ScoreName.text} {Main.Score.text}");
        screen.AppendLine("Next balls: " + string.Join(" ", Main.NextBall.Where(ball => ball.gameObject.activeSelf).Select(ball => ball.GetComponent<Image>().sprite?.name ?? "-")));
        screen.AppendLine("     0  1  2  3  4  5  6  7  8    [red cursor] (blue cursor)");
        int[] board = Board();
        for (int n = 0; n < 81; n++)
        {
            // The row label is the index of the row's first cell, so the third row reads 18.
            if (n % 9 == 0)
                screen.Append($"{n,2}  ");
            string ball = board[n] == 0 ? "." : $"{board[n]}";
            // Each cell takes three characters to line up under the header: [3] under the red
            // cursor, (3) under the blue, a dot for no ball.
            switch (Main.PosTFM.GetChild(n).GetComponent<Image>().sprite.name)
            {
                case "CursorRed":
                    screen.Append($"[{ball}]");
                    break;
                case "CursorBlue":
                    screen.Append($"({ball})");
                    break;
                default:
                    screen.Append($" {ball} ");
                    break;
            }
            if (n % 9 == 8)
                screen.AppendLine();
        }
        // Only the canvas's direct children are listed here; each active panel under the mask
        // follows on its own line, only while the mask is shown.
        screen.AppendLine(Controls(_canvas.transform));
        if (Main.Mask.activeSelf)
        {
            for (int i = 0; i < Main.Mask.transform.childCount; i++)
            {
                Transform panel = Main.Mask.transform.GetChild(i);
                if (panel.gameObject.activeSelf)
                    screen.AppendLine($"== {panel.name} ==  {Controls(panel)}");
            }
        }
        screen.AppendLine(Sound.BGMusic.isPlaying && !Sound.BGMusic.mute ? "Music: heard" : "Music: silent");
        screen.AppendLine("Sounds: " + string.Join(" ", Sound.EFS.Played.Select(clip => clip.name)));
        // Clearing makes each screen show only the sounds played since the previous call; a second
        // call in a row shows none.
        Sound.EFS.Played.Clear();
        return screen.ToString();
    }

    /// <summary>
    /// Looks at direct children only; an object with both a Toggle and a Button is shown as a
    /// toggle.
    /// </summary>
    private static string Controls(Transform parent)
    {
        StringBuilder controls = new StringBuilder();
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject child = parent.GetChild(i).gameObject;
            if (child.GetComponent<Toggle>() != null)
                controls.Append(child.GetComponent<Toggle>().isOn ? $"[x]{child.name}  " : $"[ ]{child.name}  ");
            else if (child.GetComponent<Button>() != null)
                controls.Append($"<{child.name}>  ");
            else if (child.GetComponent<InputField>() != null)
                controls.Append($"{child.name}: \"{child.GetComponent<InputField>().text}\"  ");
        }
        return controls.ToString().TrimEnd();
    }

    /// <summary>
    /// Depth first, children in creation order, returning the first match; the parent passed in is
    /// never compared itself.
    /// </summary>
    private static Transform Find(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            Transform found = child.name == name ? child : Find(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// RectTransform goes first so the GameObject's constructor makes it the transform; parenting
    /// with worldPositionStays false keeps the local position as it is.
    /// </summary>
    private static GameObject Node(string name, GameObject parent, params Type[] components)
    {
        GameObject node = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        node.transform.SetParent(parent.transform, false);
        return node;
    }

    /// <summary>
    /// Pass a group only with T as Toggle; assigning it adds the toggle to the group's list, which
    /// is what makes toggles of one group exclusive.
    /// </summary>
    private static T Control<T>(string name, GameObject parent, ToggleGroup group = null) where T : Component
    {
        T control = Node(name, parent, typeof(T)).GetComponent<T>();
        if (group != null)
            (control as Toggle).group = group;
        return control;
    }
}
