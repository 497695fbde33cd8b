// Stand-in of the script host's own part: it makes the world, creates the scripts in scripts\, hands them
// the keys typed on standard input, one name a line, and ticks them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public static class Host
    {
        public static readonly List<Script> Scripts = new List<Script>();

        // Started from the game's folder; it ends at the end of input.
        static void Main()
        {
            NewWorld();
            foreach (string file in Directory.GetFiles("scripts", "*.dll"))
            {
                Load(Assembly.LoadFrom(file));
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Keys key;
                if (Enum.TryParse(line.Trim(), true, out key))
                {
                    KeyDown(key);
                    // A few frames, so that the other side's turn or an end of game plays out.
                    for (int frame = 0; frame < 3; frame++)
                    {
                        Tick();
                    }
                }
            }
        }

        // The player at the origin facing north, and one living person 3 m in front of him.
        public static void NewWorld()
        {
            World.Entities.Clear();
            Scripts.Clear();
            // Two frames on, nothing drawn before shows on the new screen.
            Function.NextFrame();
            Function.NextFrame();
            Game.Player = new Player(new Ped("player", new Vector3(0f, 0f, 0f), true));
            new Ped("person", new Vector3(0f, 3f, 0f), true);
        }

        // Creates every class of the assembly that derives from Script.
        public static void Load(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(Script)) && !type.IsAbstract)
                {
                    Scripts.Add((Script)Activator.CreateInstance(type));
                }
            }
        }

        // Raises KeyDown with the key on every script; the key counts as pressed while they handle it.
        public static void KeyDown(Keys key)
        {
            Console.WriteLine("key " + key);
            Game.KeyPressed = key;
            foreach (Script script in Scripts)
            {
                script.RaiseKeyDown(new KeyEventArgs(key));
            }
            Game.KeyPressed = Keys.None;
        }

        // One frame: runs Tick on every script.
        public static void Tick()
        {
            foreach (Script script in Scripts)
            {
                script.RaiseTick();
            }
            Function.NextFrame();
        }
    }
}
