// A plain stand-in for the Unity engine, not Unity: animators, sprites, the camera, the attributes,
// and Debug and Gizmos, which write what they draw to standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    /// <summary>
    /// Plays a state for its clip's length when a trigger that the scene maps to it is set.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, (string state, float length)> clips = new Dictionary<string, (string, float)>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        float end;

        public void Map(string trigger, string state, float length) => clips[trigger] = (state, length);

        public void SetTrigger(string name)
        {
            if (clips.TryGetValue(name, out var clip))
            {
                (state, end) = (clip.state, Time.time + clip.length);
            }
        }

        public void SetBool(string name, bool value) => parameters[name] = value;

        public void SetFloat(string name, float value) => parameters[name] = value;

        public float GetFloat(string name) => parameters.TryGetValue(name, out object value) ? (float)value : 0;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(Time.time < end ? state : "");
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        public AnimatorStateInfo(string state) => this.state = state;

        public bool IsName(string name) => state == name;
    }

    public class SpriteRenderer : Component
    {
        public bool flipY;
    }

    /// <summary>
    /// An orthographic camera over a screen of 800 by 600 pixels.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int pixelWidth = 800, pixelHeight = 600;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            return transform.position + new Vector3((position.x - pixelWidth / 2f) * unitsPerPixel, (position.y - pixelHeight / 2f) * unitsPerPixel, position.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void DrawLine(Vector3 start, Vector3 end, Color color) => Console.WriteLine($"DrawLine {start} {end} {color}");
    }

    public static class Gizmos
    {
        public static Color color = new Color(1, 1, 1);

        public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine($"DrawWireSphere {center} {radius} {color}");
    }
}
