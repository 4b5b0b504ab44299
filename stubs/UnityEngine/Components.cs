// Stand-in for Unity 4's UnityEngine (not Unity): renderers and materials, physics, particles,
// cameras and animators, as plain data with the little behaviour the scripts rely on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        internal Renderer instanceOf;

        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = new Vector2(1, 1);

        /// <summary>Stand-in: Unity's takes shader text; here the text names the material.</summary>
        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }

        public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }

        public Color GetColor(string propertyName)
        {
            Color c;
            return _colors.TryGetValue(propertyName, out c) ? c : new Color(0, 0, 0, 0);
        }
    }

    /// <summary>Draws with its materials; material and materials give the renderer's own copies.</summary>
    public class Renderer : Component
    {
        Material[] _materials = new Material[0];

        public Material material
        {
            get { return materials.Length > 0 ? _materials[0] : null; }
            set { _materials = new[] { value }; }
        }

        public Material[] materials
        {
            get
            {
                Material[] own = (Material[])_materials.Clone();
                for (int i = 0; i < own.Length; i++)
                {
                    if (own[i].instanceOf != this)
                    {
                        own[i] = new Material(own[i]) { instanceOf = this };
                        own[i].name += " (Instance)";
                    }
                }
                _materials = own;
                return (Material[])own.Clone();
            }
            set { _materials = (Material[])value.Clone(); }
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;

        /// <summary>Changes velocity as the mode says, over one physics step where it is a force.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    velocity = velocity + force * (Time.fixedDeltaTime / mass);
                    break;
                case ForceMode.Acceleration:
                    velocity = velocity + force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocity = velocity + force * (1 / mass);
                    break;
                default:
                    velocity = velocity + force;
                    break;
            }
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class ParticleSystem : Component
    {
        public float duration = 5;
        public Color startColor = Color.white;
        public float startDelay;
        public float startLifetime = 5;
        public float startSpeed = 5;
        public float startSize = 1;
        public float startRotation;
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;

        /// <summary>A screen pixel at distance z in front of the camera, in world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographic ? orthographicSize
                : position.z * (float)Math.Tan(fieldOfView * Math.PI / 360);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            Vector3 local = new Vector3((position.x / Screen.width * 2 - 1) * halfWidth,
                (position.y / Screen.height * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    /// <summary>No animation is drawn on these machines: playing and stopping have nothing to drive.</summary>
    public class Animator : Behaviour
    {
        public void Play(int stateNameHash)
        {
        }

        public void StopPlayback()
        {
        }
    }
}
