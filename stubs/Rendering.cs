// Stand-in for Unity's render pipeline volumes (URP): a Volume, its profile and the Channel Mixer,
// holding their values; nothing is rendered.
using System;
using Il2CppSystem.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : Object
    {
        public VolumeProfile profile;
    }

    public class VolumeProfile : Object
    {
        public List<VolumeComponent> components = new();
        public bool isDirty;

        /// <summary>
        /// This stub ignores the overrides argument and accepts a second component of the same
        /// type, whereas URP's VolumeProfile.Add sets every parameter's overrideState from that
        /// argument and throws on a duplicate type.
        /// </summary>
        public VolumeComponent Add(Type type, bool overrides = false)
        {
            var component = (VolumeComponent)Activator.CreateInstance(type)!;
            components.Add(component);
            return component;
        }
    }

    public class VolumeComponent : Object { }

    public class ClampedFloatParameter
    {
        private readonly float _min, _max;
        private float _value;

        public ClampedFloatParameter(float value, float min, float max)
        {
            (_min, _max) = (min, max);
            this.value = value;
        }

        public bool overrideState;
        public float value
        {
            get => _value;
            set => _value = Mathf.Clamp(value, _min, _max);
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    /// <summary>Output channel from the input channels, in percent: 100 on the diagonal is the picture as it is.</summary>
    public class ChannelMixer : VolumeComponent
    {
        public ClampedFloatParameter redOutRedIn = new(100f, -200f, 200f);
        public ClampedFloatParameter redOutGreenIn = new(0f, -200f, 200f);
        public ClampedFloatParameter redOutBlueIn = new(0f, -200f, 200f);
        public ClampedFloatParameter greenOutRedIn = new(0f, -200f, 200f);
        public ClampedFloatParameter greenOutGreenIn = new(100f, -200f, 200f);
        public ClampedFloatParameter greenOutBlueIn = new(0f, -200f, 200f);
        public ClampedFloatParameter blueOutRedIn = new(0f, -200f, 200f);
        public ClampedFloatParameter blueOutGreenIn = new(0f, -200f, 200f);
        public ClampedFloatParameter blueOutBlueIn = new(100f, -200f, 200f);
    }
}
