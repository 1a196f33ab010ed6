// The start program: does Unity's part. Registers the scenes, loads scene 0, runs frames and
// reads typed commands from standard input (see README).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        var runner = new Runner();
        runner.Start();
        Console.WriteLine(runner.Show());
        string line;
        while (!runner.Quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(runner.Execute(line));
        }
        return 0;
    }
}
