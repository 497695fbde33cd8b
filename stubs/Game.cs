// Stand-in of the game itself: one world of peds and props. It draws nothing and prints one line for each
// thing a script does to the world or the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public enum Control
    {
        Jump,
        Enter,
        Cover
    }

    public enum WeaponHash
    {
        Pistol
    }

    public enum Bone
    {
        SKEL_Head
    }

    public static class Game
    {
        // On a keyboard the game maps Space to Jump, F to Enter and Q to Cover.
        static readonly Dictionary<Keys, Control> keyboard = new Dictionary<Keys, Control> { { Keys.Space, Control.Jump }, { Keys.F, Control.Enter }, { Keys.Q, Control.Cover } };

        // The key of the key event being handed to the scripts, None between events.
        internal static Keys KeyPressed;

        public static Player Player { get; internal set; }

        public static void FadeScreenOut(int time)
        {
            Console.WriteLine("screen fades out over " + time + " ms");
        }

        public static void FadeScreenIn(int time)
        {
            Console.WriteLine("screen fades in over " + time + " ms");
        }

        public static bool IsControlJustPressed(int index, Control control)
        {
            Control pressed;
            return keyboard.TryGetValue(KeyPressed, out pressed) && pressed == control;
        }

        /// <summary>
        /// Unlike the game, where this holds on every frame the key stays down, held keys are not
        /// tracked in this stub: a control counts as pressed only while its key event is handed
        /// out.
        /// </summary>
        public static bool IsControlPressed(int index, Control control)
        {
            return IsControlJustPressed(index, control);
        }
    }

    public class Player
    {
        public Player(Ped character)
        {
            Character = character;
        }

        public Ped Character { get; private set; }
        public int WantedLevel { get; set; }
    }

    public static class World
    {
        public static readonly List<Entity> Entities = new List<Entity>();

        // The peds within the radius, the dead too, in the order the world holds them, but not the ped itself.
        public static Ped[] GetNearbyPeds(Ped ped, float radius)
        {
            return Entities.OfType<Ped>().Where(other => other != ped && Distance(other.Position, ped.Position) <= radius).ToArray();
        }

        /// <summary>
        /// This stub ignores dynamic and placeOnGround and never fails, so the prop stays at the
        /// given point; in the game placeOnGround moves it to the ground and a model that does not
        /// load gives null.
        /// </summary>
        public static Prop CreateProp(string model, Vector3 position, bool dynamic, bool placeOnGround)
        {
            Prop prop = new Prop(model, position);
            Console.WriteLine(prop + " created at " + position);
            return prop;
        }

        static float Distance(Vector3 a, Vector3 b)
        {
            return (float)System.Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y) + (a.Z - b.Z) * (a.Z - b.Z));
        }
    }

    public abstract class Entity
    {
        static int handles;
        readonly string name;
        Vector3 position;
        bool persistent;

        protected Entity(string name, Vector3 position)
        {
            this.name = name + " #" + ++handles;
            this.position = position;
            World.Entities.Add(this);
        }

        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                Console.WriteLine(this + " moved to " + value);
            }
        }

        // In degrees, 0 facing north (+Y), turning to the west.
        public float Heading { get; set; }

        public Vector3 ForwardVector
        {
            get
            {
                double radians = Heading * System.Math.PI / 180;
                return new Vector3((float)-System.Math.Sin(radians), (float)System.Math.Cos(radians), 0f);
            }
        }

        public bool IsPersistent
        {
            get { return persistent; }
            set
            {
                persistent = value;
                Console.WriteLine(this + (value ? " made persistent" : " no longer persistent"));
            }
        }

        public void Delete()
        {
            World.Entities.Remove(this);
            Console.WriteLine(this + " deleted");
        }

        public void MarkAsNoLongerNeeded()
        {
            persistent = false;
            Console.WriteLine(this + " released to the game");
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class Prop : Entity
    {
        public Prop(string model, Vector3 position) : base(model, position)
        {
        }
    }

    public class Ped : Entity
    {
        public Ped(string name, Vector3 position, bool isHuman) : base(name, position)
        {
            IsHuman = isHuman;
            Task = new Tasks(this);
            Weapons = new WeaponCollection(this);
        }

        public bool IsHuman { get; private set; }
        public bool IsDead { get; private set; }
        public bool IsAlive
        {
            get { return !IsDead; }
        }
        public Tasks Task { get; private set; }
        public WeaponCollection Weapons { get; private set; }

        public void Kill()
        {
            IsDead = true;
            Console.WriteLine(this + " killed");
        }

        // The head stands 0.7 m above the ped's position.
        public Vector3 GetBoneCoord(Bone bone)
        {
            // Every bone gives this same point in this stub, while the game returns the asked
            // bone's own position.
            return Position + new Vector3(0f, 0f, 0.7f);
        }
    }

    public class Tasks
    {
        readonly Ped ped;

        internal Tasks(Ped ped)
        {
            this.ped = ped;
        }

        public void ClearAllImmediately()
        {
            Console.WriteLine(ped + "'s tasks cleared");
        }
    }

    public class WeaponCollection
    {
        readonly Ped ped;

        internal WeaponCollection(Ped ped)
        {
            this.ped = ped;
        }

        public void Give(WeaponHash weapon, int ammo, bool equipNow, bool isAmmoLoaded)
        {
            Console.WriteLine(ped + " given " + weapon + " with " + ammo + " rounds");
        }

        public void RemoveAll()
        {
            Console.WriteLine(ped + "'s weapons removed");
        }
    }
}
