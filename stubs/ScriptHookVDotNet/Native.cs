// A stand-in for GTA V with ScriptHookVDotNet (v3 API), not the real game: vectors, natives and the screen.
using System;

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

        public float DistanceTo(Vector3 position)
        {
            Vector3 d = this - position;
            return (float)System.Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public override string ToString() => $"({X}, {Y}, {Z})";
    }
}

namespace GTA.Native
{
    public enum Hash : ulong
    {
        CREATE_CHECKPOINT = 0x0134F0835AB6BFCB,
        SET_CHECKPOINT_CYLINDER_HEIGHT = 0x2707AAE9D9297D89,
        DELETE_CHECKPOINT = 0xF5ED37F54CD4D52E,
        ADD_TO_CLOCK_TIME = 0xD716F30D8C8980E2,
        PLAY_MISSION_COMPLETE_AUDIO = 0xB138AAB8A70D3C69
    }

    public static class Function
    {
        private static int _lastCheckpoint;

        public static void Call(Hash hash, params object[] arguments) => Console.WriteLine($"{hash}({string.Join(", ", arguments)})");

        public static T Call<T>(Hash hash, params object[] arguments)
        {
            // Only CREATE_CHECKPOINT returns a value here, 1 for the first call and one more for
            // each call after it. Every other native gives the type's default, where the game
            // returns whatever the native itself yields.
            T result = hash == Hash.CREATE_CHECKPOINT ? (T)(object)++_lastCheckpoint : default;
            Console.WriteLine($"{hash}({string.Join(", ", arguments)}) = {result}");
            return result;
        }
    }
}

namespace GTA.UI
{
    public static class Screen
    {
        public static void ShowHelpText(string helpText) => Console.WriteLine("Help text: " + helpText);

        public static void FadeOut(int time) => Console.WriteLine($"Screen fades out in {time} ms");

        public static void FadeIn(int time) => Console.WriteLine($"Screen fades in in {time} ms");
    }

    public static class Notification
    {
        public static void PostTicker(string message, bool isImportant, bool cacheMessage) => Console.WriteLine("Ticker: " + message);
    }
}
