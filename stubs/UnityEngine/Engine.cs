// Stand-in for the Unity engine: time, input, scenes, the console, UI values and tilemaps.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Host.time;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
    }

    public enum KeyCode { A, D, E, F, Space, Escape }

    // What the host holds in the current frame.
    public static class Input
    {
        public static Vector3 mousePosition => Host.mouse;
        public static bool GetKey(KeyCode key) => Host.keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Host.keysUp.Contains(key);
        public static bool GetMouseButtonUp(int button) => button == 0 && Host.mouseUp;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static bool quitRequested; // set by Quit, for the host to read
        public static void Quit() => quitRequested = true;
    }

    public static class Screen
    {
        public static bool fullScreen;
    }

    // Drawing is a renderer's work: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
    }
}

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    public class Tile : TileBase { }

    public class GridLayout
    {
        public Vector3 cellSize = new Vector3(1, 1, 0);
    }

    // Tiles in the cells of a grid whose origin is the tilemap's position.
    public class Tilemap : Component
    {
        Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        Dictionary<Vector3Int, Matrix4x4> matrices = new Dictionary<Vector3Int, Matrix4x4>();

        public GridLayout layoutGrid { get; } = new GridLayout();

        Vector3 Cell => Vector3.Scale(layoutGrid.cellSize, transform.localScale);

        public Vector3Int WorldToCell(Vector3 position)
        {
            Vector3 local = Vector3.Divide(position - transform.position, Cell);
            return new Vector3Int((int)Math.Floor(Math.Round(local.x, 4)), (int)Math.Floor(Math.Round(local.y, 4)), 0);
        }

        public Vector3 CellToWorld(Vector3Int cell) => transform.position + new Vector3(cell.x * Cell.x, cell.y * Cell.y, 0);

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase tile) ? tile : null;
        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position);
            else tiles[position] = tile;
        }

        public void SetTransformMatrix(Vector3Int position, Matrix4x4 transform) => matrices[position] = transform;

        public BoundsInt cellBounds => tiles.Count == 0 ? default : new BoundsInt
        {
            xMin = tiles.Keys.Min(c => c.x), xMax = tiles.Keys.Max(c => c.x) + 1,
            yMin = tiles.Keys.Min(c => c.y), yMax = tiles.Keys.Max(c => c.y) + 1
        };
    }
}
