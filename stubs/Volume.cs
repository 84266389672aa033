// Stands in for the Scriptable Render Pipeline's volumes (UnityEngine.Rendering) and URP's
// ChromaticAberration override.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        /// <summary>Stand-in only: adds an override, as the scene's profile holds it.</summary>
        public T Add<T>() where T : VolumeComponent, new()
        {
            // SRP's VolumeProfile.Add throws when the profile already holds that type; this stub
            // adds a duplicate without a check.
            var c = CreateInstance<T>();
            components.Add(c);
            return c;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    [Serializable]
    public class VolumeParameter<T>
    {
        [SerializeField] protected T m_Value;
        public virtual T value { get => m_Value; set => m_Value = value; }
    }

    [Serializable]
    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max) { this.min = min; this.max = max; this.value = value; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ChromaticAberration : VolumeComponent
    {
        public ClampedFloatParameter intensity = new(0, 0, 1);
    }
}
