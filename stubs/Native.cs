// Stand-in of the game's natives and vectors, v2 API: a native call does nothing but print itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GTA.Native
{
    public enum Hash
    {
        REQUEST_ANIM_DICT,
        TASK_PLAY_ANIM,
        SET_PED_SHOOTS_AT_COORD,
        TASK_USE_NEAREST_SCENARIO_TO_COORD_WARP,
        _SET_AUDIO_FLAG,
        _PLAY_AMBIENT_SPEECH1,
        BEGIN_TEXT_COMMAND_DISPLAY_HELP,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        END_TEXT_COMMAND_DISPLAY_HELP
    }

    /// <summary>
    /// In this stub an argument only becomes text for the printed line; the game turns it into a
    /// native value, an entity into its handle.
    /// </summary>
    public class InputArgument
    {
        readonly string text;

        InputArgument(string text)
        {
            this.text = text;
        }

        public static implicit operator InputArgument(string value)
        {
            return new InputArgument("\"" + value + "\"");
        }

        public static implicit operator InputArgument(int value)
        {
            return new InputArgument(value.ToString(CultureInfo.InvariantCulture));
        }

        public static implicit operator InputArgument(float value)
        {
            return new InputArgument(value.ToString(CultureInfo.InvariantCulture));
        }

        public static implicit operator InputArgument(double value)
        {
            return new InputArgument(value.ToString(CultureInfo.InvariantCulture));
        }

        public static implicit operator InputArgument(bool value)
        {
            return new InputArgument(value ? "true" : "false");
        }

        public static implicit operator InputArgument(GTA.Entity value)
        {
            return new InputArgument(value.ToString());
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Function
    {
        static HashSet<string> textLastFrame = new HashSet<string>();
        static HashSet<string> textThisFrame = new HashSet<string>();

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            string line = "native " + hash + "(" + string.Join(", ", arguments.Select(argument => argument.ToString())) + ")";
            // Text drawn on screen lasts one frame, so scripts draw it every frame: it prints where the frame
            // before did not show it.
            if (hash.ToString().Contains("TEXT"))
            {
                textThisFrame.Add(line);
                if (textLastFrame.Contains(line))
                {
                    return;
                }
            }
            Console.WriteLine(line);
        }

        internal static void NextFrame()
        {
            textLastFrame = textThisFrame;
            textThisFrame = new HashSet<string>();
        }
    }
}

namespace GTA.Math
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 operator +(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3 operator *(Vector3 vector, float scale)
        {
            return new Vector3(vector.X * scale, vector.Y * scale, vector.Z * scale);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", X, Y, Z);
        }
    }
}
