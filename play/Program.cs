using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Starts the game: `dotnet run --project play -- [seed] < moves.txt`, one command a line.
public static class Program
{
    static List<string> lastFrame = new(), frame = new();
    static int frameNumber, repeats;

    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Engine.output = Collect;
        Session.Start(args.Length > 0 ? int.Parse(args[0]) : -1);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            EndFrame();
            Collect($"> {line}");
            Session.Run(line);
        }
        EndFrame();
        EndFrame();
    }

    // What one frame printed; frames that print the same as the one before are counted, not printed again.
    static void Collect(string line)
    {
        if (Time.frameCount != frameNumber) EndFrame();
        frameNumber = Time.frameCount;
        frame.Add(line);
    }

    static void EndFrame()
    {
        if (frame.Count > 0 && frame.SequenceEqual(lastFrame))
            repeats++;
        else
        {
            if (repeats > 0) Console.WriteLine($"  (то же ещё {repeats} кадр.)");
            repeats = 0;
            frame.ForEach(Console.WriteLine);
            if (frame.Count > 0) lastFrame = frame;
        }
        frame = new();
    }
}
