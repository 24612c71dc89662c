// The start. Unity would load the game's scene and run its player; here Scene builds the scene in
// code and Commands runs the player loop on typed commands, one a line, from standard input or the
// file named on the command line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Commands commands = Commands.Start();
        string line;
        while (!Application.isQuitting && (line = input.ReadLine()) != null)
        {
            if (!commands.Run(line))
                break;
        }
        return 0;
    }
}
