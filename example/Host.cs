// Stand-in for the engine's player, the host that loads the game's scene: it builds the Level object
// with its data as scene loading would, runs frames, passes taps and the back key from a terminal,
// and prints the grid of glyphs that the engine would draw.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using RenriRen.CMDFramework;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    private const string USAGE = "usage: tap X Y | esc | wait S | quit";

    private readonly Level level;
    private readonly Camera camera;
    // What the terminal shows for each glyph sprite; a wide glyph covers its right half too.
    private readonly Dictionary<Sprite, string> glyphs = new Dictionary<Sprite, string>();
    private readonly HashSet<Sprite> wideGlyphs = new HashSet<Sprite>();

    public Level Level
    {
        get { return level; }
    }

    public Host(string dataPath = null)
    {
        Engine.Reset();
        camera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();

        // The object stays inactive until its serialized fields are filled, so Awake finds its data.
        GameObject go = new GameObject("Level", typeof(AspectRatioFitter));
        go.SetActive(false);
        level = go.AddComponent<Level>();
        go.AddComponent<AD>();
        go.AddComponent<CMDAudio>();

        JsonUtility.FromJsonOverwrite(File.ReadAllText(dataPath ?? Path.Combine(AppContext.BaseDirectory, "Level.json")), level);
        string[] lists = (string[])Field("m_CharLists").GetValue(level);
        Field("m_Chars").SetValue(level, lists[0].Select(c => MakeGlyph(c.ToString(), false)).ToArray());
        Field("m_WideChars").SetValue(level, MakeWideGlyphs(lists[1]));
        Field("m_SpecialChars").SetValue(level, MakeWideGlyphs(lists[2]));

        go.SetActive(true);
        Wait(2);
    }

    public static void Main()
    {
        Host host = new Host();
        Console.OutputEncoding = Encoding.UTF8;
        Console.Write(host.Render(true));

        string line;
        while ((line = Console.ReadLine()) != null && host.Command(line))
        {
            Console.Write(host.Render(true));
        }
        host.Quit();
    }

    /// <summary>
    /// Runs one command line; false once it is quit.
    /// </summary>
    public bool Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : string.Empty;
        if (verb == "tap" && words.Length == 3 && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y))
        {
            Tap(x, y);
        }
        else if (verb == "esc" && words.Length == 1)
        {
            Esc();
        }
        else if (verb == "wait" && words.Length == 2 && float.TryParse(words[1], out float seconds))
        {
            Wait(seconds);
        }
        else if (verb == "quit" && words.Length == 1)
        {
            return false;
        }
        else
        {
            Console.WriteLine(USAGE);
        }
        return true;
    }

    /// <summary>
    /// A touch on cell (x, y), row 0 at the top: Began for one frame, Ended the next.
    /// </summary>
    public void Tap(int x, int y)
    {
        Vector2 position = new Vector2((x + 0.5f) * UnityEngine.Screen.width / level.Width, (level.Height - y - 0.5f) * UnityEngine.Screen.height / level.Height);
        Engine.Touches.Add(new Touch { phase = TouchPhase.Began, position = position });
        Engine.Frame();
        Engine.Touches.Add(new Touch { phase = TouchPhase.Ended, position = position });
        Engine.Frame();
        Wait(2);
    }

    /// <summary>
    /// The back key, down for one frame.
    /// </summary>
    public void Esc()
    {
        Engine.HeldKeys.Add(KeyCode.Escape);
        Engine.Frame();
        Engine.HeldKeys.Remove(KeyCode.Escape);
        Wait(2);
    }

    public void Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += Engine.Step)
        {
            Engine.Frame();
        }
    }

    public void Quit()
    {
        Engine.Quit();
    }

    /// <summary>
    /// The screen, a line a row; with ansi, each cell in its glyph and background colours.
    /// </summary>
    public string Render(bool ansi = false)
    {
        Image[,] fg = Cells("Foreground");
        Image[,] bg = Cells("Background");
        StringBuilder sb = new StringBuilder();
        for (int row = 0; row < level.Height; row++)
        {
            int y = level.Height - row - 1;
            for (int x = 0; x < level.Width; x++)
            {
                Image f = fg[x, y];
                bool visible = f.sprite && f.color.a > 0;
                string text = visible ? glyphs[f.sprite] : " ";
                if (ansi)
                {
                    Color back = bg[x, y].color.a > 0 ? bg[x, y].color : camera.backgroundColor;
                    sb.Append("\u001b[38;2;" + Rgb(f.color) + ";48;2;" + Rgb(back) + "m");
                }
                sb.Append(text);
                if (visible && wideGlyphs.Contains(f.sprite))
                {
                    x++;
                }
            }
            sb.Append(ansi ? "\u001b[0m\n" : "\n");
        }
        return sb.ToString();
    }

    /// <summary>
    /// The grid's images of one layer ("Foreground" or "Background"), indexed [x, y] with y = 0 at the bottom.
    /// </summary>
    public Image[,] Cells(string containerName)
    {
        Image[,] cells = new Image[level.Width, level.Height];
        for (int i = 0; i < level.transform.childCount; i++)
        {
            Transform container = level.transform.GetChild(i);
            for (int j = 0; container.name == containerName && j < container.childCount; j++)
            {
                string[] xy = container.GetChild(j).name.Split('_');
                cells[int.Parse(xy[0]), int.Parse(xy[1])] = container.GetChild(j).GetComponent<Image>();
            }
        }
        return cells;
    }

    private Sprite[] MakeWideGlyphs(string chars)
    {
        List<Sprite> sprites = new List<Sprite>();
        foreach (char c in chars)
        {
            bool wide = (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3) || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6);
            sprites.Add(MakeGlyph(c.ToString(), wide));
            sprites.Add(MakeGlyph(" ", false));
            sprites[sprites.Count - 1].name = c.ToString();
        }
        return sprites.ToArray();
    }

    // A blank placeholder sprite named after its character.
    private Sprite MakeGlyph(string text, bool wide)
    {
        Sprite sprite = new Sprite { name = text };
        glyphs[sprite] = text;
        if (wide)
        {
            wideGlyphs.Add(sprite);
        }
        return sprite;
    }

    private static string Rgb(Color c)
    {
        return (int)(c.r * 255) + ";" + (int)(c.g * 255) + ";" + (int)(c.b * 255);
    }

    private static FieldInfo Field(string name)
    {
        return typeof(CMDLevel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
