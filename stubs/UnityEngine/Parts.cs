// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): the parts that the scripts use, with
// only the state that they read and write. Not Unity's code: a plain replacement written from this
// project's calls. Nothing is drawn and nothing collides.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class HideInInspector : Attribute
    {
    }

    public class SerializeField : Attribute
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class Material : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Collider : Behaviour
    {
    }

    public class MeshCollider : Collider
    {
    }

    public class Terrain : Behaviour
    {
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;

        /// <summary>
        /// A force over one step of 0.02 s changes the velocity by force × 0.02 / mass.
        /// </summary>
        public void AddForce(Vector3 force)
        {
            velocity += force * (Time.deltaTime / mass);
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Host control: for a trigger, the function that its clip calls (an animation event).
        /// </summary>
        public Dictionary<string, string> events = new Dictionary<string, string>();

        /// <summary>
        /// The triggers set, in order.
        /// </summary>
        public List<string> triggers = new List<string>();

        /// <summary>
        /// The trigger's animation event reaches the GameObject's components in the next frame.
        /// </summary>
        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (events.TryGetValue(name, out string function))
            {
                Engine.AnimationEvent(gameObject, function);
            }
        }
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color value) ? value : default;
        }

        internal void CopyTo(MaterialPropertyBlock other)
        {
            foreach (var pair in colors) { other.colors[pair.Key] = pair.Value; }
        }
    }

    public class MeshRenderer : Component
    {
        readonly Dictionary<int, MaterialPropertyBlock> blocks = new Dictionary<int, MaterialPropertyBlock>();

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (blocks.TryGetValue(materialIndex, out MaterialPropertyBlock block)) { block.CopyTo(properties); }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            blocks[materialIndex] = new MaterialPropertyBlock();
            properties.CopyTo(blocks[materialIndex]);
        }
    }

    public class Light : Behaviour
    {
        public float range = 10;
        public Color color = new Color(1, 1, 1);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// The camera is orthographic: the screen point's place on the view, z along the view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float height = orthographicSize * 2;
            float width = height * Screen.width / Screen.height;
            Quaternion rotation = transform.rotation;
            return transform.position
                + rotation * Vector3.right * ((position.x / Screen.width - 0.5f) * width)
                + rotation * Vector3.up * ((position.y / Screen.height - 0.5f) * height)
                + rotation * Vector3.forward * position.z;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }
}
