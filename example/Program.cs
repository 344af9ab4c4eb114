// The host's part: loads the launcher, runs the frames and reads commands from standard input:
// click PATH, key KEYCODE, wait SECONDS, scroll PATH Y, show. The end of input ends the run.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Headless;

// The launcher scene is loaded and Host.Wait(1f) runs before the first command is read, so every
// command acts on the scene as it stands after that wait.
Host.Load("Assets/Launcher.unity");
Host.Wait(1f);
string line;
// Host.IsQuit is tested before ReadLine, so once the host reports quitting, no further line is
// taken from input.
while (!Host.IsQuit && (line = Console.ReadLine()) != null)
{
    // A count of 2 keeps the command word apart from everything after it, so "scroll
    // RankForm/scroll1 0" yields "scroll" and "RankForm/scroll1 0"; the remainder is trimmed below
    // because it can still carry spaces.
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    string arg = words.Length > 1 ? words[1].Trim() : "";
    switch (words[0])
    {
        case "click":
            if (!Host.Click(arg)) Console.WriteLine("no button to click at " + arg);
            Host.Step();
            break;
        case "key":
            // TryParse is called with ignoreCase true, so "space" and "Space" both match
            // KeyCode.Space; text matching no member prints a message instead.
            if (Enum.TryParse(arg, true, out KeyCode key)) Host.Key(key);
            else Console.WriteLine("unknown key " + arg);
            break;
        case "wait":
            // With the invariant culture, "1.5" is read as one and a half whatever the machine's
            // locale is.
            if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) Host.Wait(seconds);
            else Console.WriteLine("wait takes seconds, e.g. wait 1.5");
            break;
        case "scroll":
            // The last space splits path from position, so a path holding spaces still works: "A
            // B/c 2" gives path "A B/c" and y 2.
            int space = arg.LastIndexOf(' ');
            if (space < 0 || !float.TryParse(arg.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) Console.WriteLine("scroll takes a path and a position, e.g. scroll RankForm/scroll1 0");
            else if (!Host.Scroll(arg.Substring(0, space), y)) Console.WriteLine("no scroll view at " + arg.Substring(0, space));
            // Step runs after a scroll whether or not it succeeded, as it does after click.
            Host.Step();
            break;
        case "show":
            Console.Write(Host.Show());
            break;
        default:
            Console.WriteLine("commands: click PATH, key KEYCODE, wait SECONDS, scroll PATH Y, show");
            break;
    }
}
