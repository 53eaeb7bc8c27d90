using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            Scenes.Setup();
            Engine.Start(Scenes.First);
            var commands = new Commands(Console.Out);
            string line;
            while (Engine.Running && (line = Console.ReadLine()) != null)
            {
                commands.Run(line);
            }
            if (Engine.Running)
            {
                Commands.Quit();
            }
        }
    }
}
