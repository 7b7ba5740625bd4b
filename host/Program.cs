// The start program: `dotnet run --project host [-- SEED]` plays the game by commands read from
// standard input; `arabic TEXT` and `joystick` run the two library examples.
using System;
using System.Linq;
using ArabicSupport;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "arabic")
        {
            Console.WriteLine(ArabicFixer.Fix(string.Join(" ", args.Skip(1))));
            return 0;
        }
        if (args.Length > 0 && args[0] == "joystick")
        {
            var example = JoystickExample.Load();
            for (string line; (line = Console.ReadLine()) != null;) Console.Write(example.Command(line));
            return 0;
        }
        UnityEngine.Random.InitState(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        var scene = GameScene.Load();
        for (string line; (line = Console.ReadLine()) != null;) Console.Write(scene.Command(line));
        return 0;
    }
}
