using System;

// Starts the game in the main menu and plays it from typed commands, one a line.
public static class Program
{
    public static void Main()
    {
        Host.Start(0);
        Console.WriteLine(Host.State());
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
            if (line.Trim() != "") Console.WriteLine(Host.Run(line));
    }
}
