// The start command: loads the Launcher scene, then runs one command a line from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Host.LoadScene(0);
        Host.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Commands.Execute(line, Console.Out);
        }
    }
}
