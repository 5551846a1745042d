// Stand-in for the Unity engine: Screen, Camera (orthographic, no rendering), Renderer / SpriteRenderer,
// AudioSource and ParticleSystem as plain holders.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1080; } }

        public static int height { get { return 1920; } }
    }

    /// An orthographic camera looking down +z without rotation; the screen is Screen.width x Screen.height.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        float mAspect = -1f;

        /// The active camera tagged "MainCamera", else the first active camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in EngineLoop.AllObjects())
                {
                    Camera cam = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (cam != null && cam.enabled)
                    {
                        if (go.tag == "MainCamera")
                        {
                            return cam;
                        }
                        first = first ?? cam;
                    }
                }
                return first;
            }
        }

        public int pixelWidth { get { return Screen.width; } }

        public int pixelHeight { get { return Screen.height; } }

        public float aspect
        {
            get { return mAspect > 0 ? mAspect : (float)pixelWidth / pixelHeight; }
            set { mAspect = value; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(pixelWidth * 0.5f + d.x / (orthographicSize * aspect) * pixelWidth * 0.5f,
                pixelHeight * 0.5f + d.y / orthographicSize * pixelHeight * 0.5f, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - pixelWidth * 0.5f) / (pixelWidth * 0.5f) * orthographicSize * aspect,
                c.y + (position.y - pixelHeight * 0.5f) / (pixelHeight * 0.5f) * orthographicSize, c.z + position.z);
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        /// Plain value (set by the prefab or scene), not derived from the sprite.
        public Vector2 size = Vector2.one;
        public bool flipX;
    }

    /// No sound device: Play and Stop do nothing.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    /// No particles: duration and start lifetime are kept for the callers that time effects with them.
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public float startLifetime = 5f;

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem mSystem;

            internal MainModule(ParticleSystem system)
            {
                mSystem = system;
            }

            public float duration { get { return mSystem.duration; } }

            public MinMaxCurve startLifetime { get { return new MinMaxCurve { constantMax = mSystem.startLifetime }; } }
        }

        public struct MinMaxCurve
        {
            public float constantMax;
        }
    }
}
