using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: loads the level, then reads "KEYS FRAMES" lines, holds those keys for that many
/// frames and prints every live root object.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Level.Load();
        var frame = 0;
        string line;
        // Escape quits through the game manager; end of input ends too
        while (Application.isPlaying && (line = Console.ReadLine()) != null)
        {
            List<KeyCode> keys;
            int frames;
            if (!TryRead(line, out keys, out frames))
            {
                Console.WriteLine("cannot read '" + line + "': expected KEYS FRAMES, KEYS being - or keys joined by + from " + string.Join(" ", Enum.GetNames<KeyCode>()));
                continue;
            }
            // Hold replaces the whole held set, so any key not named is released. A key held over
            // two lines counts as pressed only in the first of its frames, because each step
            // copies held into previous.
            Input.Hold(keys.ToArray());
            // The isPlaying check ends a batch as soon as a quit happens inside it, and frame
            // counts only the frames actually run.
            for (int i = 0; i < frames && Application.isPlaying; i++)
            {
                Engine.Step();
                frame++;
            }
            Print(frame);
        }
    }

    private static bool TryRead(string line, out List<KeyCode> keys, out int frames)
    {
        keys = new List<KeyCode>();
        var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // For example "D+Space 30" passes, while "D 0", "D" and "D 30 x" fail.
        if (parts.Length != 2 || !int.TryParse(parts[1], out frames) || frames < 1)
        {
            frames = 0;
            return false;
        }
        if (parts[0] == "-")
        {
            return true;
        }
        foreach (var name in parts[0].Split('+'))
        {
            KeyCode key;
            // A number such as 42 parses as a KeyCode but is not defined, so it fails too; one bad
            // name rejects the whole line.
            if (!Enum.TryParse(name, out key) || !Enum.IsDefined(key))
            {
                return false;
            }
            keys.Add(key);
        }
        return true;
    }

    // Name and position; the player's health, animation and facing; a disabled collider; a fading sprite
    private static void Print(int frame)
    {
        Console.WriteLine("frame " + frame);
        foreach (var go in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            var position = go.transform.position;
            var text = string.Format("  {0} ({1:0.00}, {2:0.00})", go.name, position.x, position.y);
            var player = go.GetComponent<PlayerController>();
            if (player != null)
            {
                var shown = player.animations.First(art => art.gameObject.activeSelf).gameObject.name;
                // A negative x scale on the art means it is mirrored to face left.
                text += ", health " + player.health + ", " + shown + ", facing " + (player.playerArt.localScale.x < 0 ? "left" : "right");
            }
            var box = go.GetComponent<BoxCollider2D>();
            if (box != null && !box.enabled)
            {
                text += ", collider off";
            }
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.color.a < 1)
            {
                text += ", alpha " + sprite.color.a.ToString("0.00");
            }
            Console.WriteLine(text);
        }
    }
}
