/*
 * Drives the game from standard input: Main calls Start once, then hands each line to Do and
 * prints what it returns. Start has to come first, since it fills Scenes' build list and loads
 * index 0, the menu builder that sets Scenes.menu for the play command. Do picks a command by its
 * first word, changes input or calls Engine.Run for a span of seconds, and answers with Status, a
 * one-line summary of time, player, enemies, arrows and smoke, or with an error line.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Loads the menu, then plays the scenes from typed commands, one a line, and prints a status line
/// after each.
/// </summary>
public static class Play
{
    public static void Main()
    {
        Start();
        // The loop ends when standard input closes, since ReadLine then gives null.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Do(line));
        }
    }

    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
    }

    public static string Do(string line)
    {
        // RemoveEmptyEntries lets runs of spaces split words; a blank line gives no words,
        // FirstOrDefault gives null, and the switch falls to the unknown-command error.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "play":
                    // The click comes in a frame, and the level that it loads starts in the next.
                    Scenes.menu.PlayGame();
                    Engine.Run(0.001f);
                    break;
                case "press":
                    // The keys go down in the next frame and stay held for the seconds given, or one frame.
                    bool timed = float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds);
                    // Example: "press A D 0.5" holds A and D for 0.5 s; "press Space" parses no
                    // number, so Space is held for 0.001 s; "press 2" holds nothing for 2 s,
                    // because the number is the only word after press.
                    KeyCode[] keys = words.Skip(1).SkipLast(timed ? 1 : 0).Select(Key).ToArray();
                    Array.ForEach(keys, key => Input.SetKey(key, true));
                    Engine.Run(timed ? seconds : 0.001f);
                    Array.ForEach(keys, key => Input.SetKey(key, false));
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                    break;
                case "wait":
                    Engine.Run(Number(words[1]));
                    break;
                case "gizmos":
                    Engine.DrawGizmos();
                    break;
                default:
                    return "error: unknown command: " + line;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            return "error: " + e.Message;
        }
        return Status();
    }

    /// <summary>
    /// The letter check stops Enum.Parse from taking a number such as "5" as a KeyCode value.
    /// </summary>
    static KeyCode Key(string word) => char.IsLetter(word[0]) ? Enum.Parse<KeyCode>(word) : throw new FormatException("unknown key: " + word);

    /// <summary>
    /// Invariant culture reads "0.5" the same under any locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static string Status()
    {
        string status = $"t={Time.time:F2}";
        PlayerCombatDynamic player = Object.FindObjectsOfType<PlayerCombatDynamic>().FirstOrDefault();
        // No PlayerCombatDynamic in play means the level is not loaded, so the line ends in
        // "menu".
        if (player == null)
        {
            return status + " menu";
        }
        // A layer is named only when enemyLayers equals that one layer's mask exactly; a mask of
        // two layers, or of none, reads "none". The scene starts it at Combat A's mask.
        string layer = new[] { "Combat A", "Combat B", "Combat C" }.FirstOrDefault(name => LayerMask.GetMask(name) == player.enemyLayers.value) ?? "none";
        status += $" | player {(Vector2)player.transform.position} hp {player.currentHealth} visible {player.isVisible} weapon {(player.isMelee ? "sword" : "bow")}"
            + $" layer {layer} attacking {player.GetComponent<StateMachine>().isAttacking}";
        foreach (Enemy enemy in Object.FindObjectsOfType<Enemy>())
        {
            status += $" | {enemy.name} {(Vector2)enemy.transform.position} hp {enemy.currentHealth} ai {(enemy.GetComponent<EnemyAI>().enabled ? "on" : "off")}";
        }
        return status + $" | arrows {Object.FindObjectsOfType<CorvoArrow>().Length} smoke {Object.FindObjectsOfType<SmokeScreen>().Length}";
    }
}
