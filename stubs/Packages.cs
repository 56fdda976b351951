// Stands in for Unity's scene manager, events and the packages that src/ uses: UI, TextMeshPro and Timeline.
// Only what src/ calls and what example/ needs to do the engine's part.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static int active = -1, pending = -1;

        /// <summary>Tells the engine's part which scene to build.</summary>
        public static event Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        // Loads at the start of the next frame.
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        internal static void LoadPending()
        {
            if(pending < 0)
            {
                return;
            }
            Engine.objects.Where(g => g.transform.parent is null && !g.kept).ToList().ForEach(Engine.DestroyNow);
            active = pending;
            pending = -1;
            Console.WriteLine($"Scene {active} loaded");
            sceneLoaded?.Invoke(GetActiveScene());
        }

        internal static void Reset()
        {
            active = pending = -1;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ToList().ForEach(l => l());
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        Sprite shown;
        public Color color = Color.white;

        public Sprite sprite
        {
            get => shown;
            set
            {
                shown = value;
                Console.WriteLine($"[{gameObject.name}] image: {value?.name}");
            }
        }
    }

    public class Slider : Component
    {
        float shown;

        public float value
        {
            get => shown;
            set
            {
                // The value is stored unclamped, so "bgm 5" keeps 5. Unity's Slider clamps the
                // value to its minimum and maximum.
                shown = value;
                Console.WriteLine($"[{gameObject.name}] slider: {value}");
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        string shown = "";
        public Color color = Color.white;

        public string text
        {
            get => shown;
            set
            {
                shown = value;
                Console.WriteLine($"[{gameObject.name}] {value}");
            }
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>A timeline of a given duration that stops by itself at its end.</summary>
    public class PlayableDirector : Component
    {
        public double duration;
        public double time;
        public PlayState state { get; private set; }
        public event Action<PlayableDirector> played, stopped;

        public void Play()
        {
            time = 0;
            state = PlayState.Playing;
            Console.WriteLine($"Timeline played: {gameObject.name}");
            played?.Invoke(this);
        }

        public void Resume() => state = PlayState.Playing;

        void Update()
        {
            if(state == PlayState.Playing && (time += Time.deltaTime) >= duration)
            {
                state = PlayState.Paused;
                stopped?.Invoke(this);
            }
        }
    }
}
