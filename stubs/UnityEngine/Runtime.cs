// Stand-in for Unity: time, input, the application, the screen and the log, all set or read by the
// host; Debug output goes to standard output. JsonUtility hands on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static float clock;

        public static float timeScale { get; set; } = 1;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        internal static void Advance(float delta)
        {
            unscaledDeltaTime = delta;
            deltaTime = delta * timeScale;
            clock += delta;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // Host side: the touches of this frame.
        public static Touch[] touches { get; set; } = new Touch[0];

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        // Host side: the value an axis reads until it is set again.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void Reset()
        {
            axes.Clear();
            touches = new Touch[0];
        }
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath { get; set; }

        public static string productName { get; set; }

        public static string version { get; set; }

        // Host side: true once the game asked to quit.
        public static bool quitRequested { get; private set; }

        public static void Quit() => quitRequested = true;

        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void Reset()
        {
            logMessageReceived = null;
            quitRequested = false;
        }
    }

    public static class Screen
    {
        public static int width { get; set; }

        public static int height { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString(), LogType.Log, string.Empty);

        public static void LogError(object message) => Write(message?.ToString(), LogType.Error, string.Empty);

        public static void LogErrorFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Error, string.Empty);

        internal static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);

        static void Write(string message, LogType type, string stackTrace)
        {
            Console.WriteLine(type == LogType.Exception ? message + "\n" + stackTrace : message);
            Application.Log(message, stackTrace, type);
        }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, new NumberList());

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite);

        // Unity writes a byte array as a list of numbers, not as base64; Newtonsoft reads both.
        class NumberList : JsonConverter<byte[]>
        {
            public override bool CanRead => false;

            public override void WriteJson(JsonWriter writer, byte[] value, JsonSerializer serializer) => serializer.Serialize(writer, Array.ConvertAll(value, b => (int)b));

            public override byte[] ReadJson(JsonReader reader, Type objectType, byte[] existingValue, bool hasExistingValue, JsonSerializer serializer) =>
                throw new NotSupportedException();
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);

        public static float Abs(float f) => Math.Abs(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static int FloorToInt(float f) => (int)Math.Floor(f);

        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Cos(float f) => (float)Math.Cos(f);

        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    }
}
