// A plain stand-in for Unity's UI, audio mixer, render volumes and TextMesh Pro, not their code:
// the members that the game's scripts call, as plain state that the host shows.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new();

        /// <summary>
        /// This stub stores any name and returns true; Unity's AudioMixer returns false for a name
        /// that is not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
        public override string ToString() => string.Join(", ", floats.Select(f => f.Key + "=" + f.Value.ToString(CultureInfo.InvariantCulture)));
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent
    {
        public bool active = true;
        public override string ToString() => GetType().Name + (active ? " on" : " off");
    }

    public class VolumeProfile
    {
        public readonly List<VolumeComponent> components = new();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        public override string ToString() => string.Join(", ", components);
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile;
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public class Vignette : VolumeComponent { }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color;
    }

    public class TMP_Dropdown : Behaviour
    {
        public List<string> options = new();
        public int value;
        public void SetValueWithoutNotify(int input) => value = input;
        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> options) => this.options.AddRange(options);
        /// <summary>
        /// Does nothing in this stub, while TextMesh Pro redraws the shown caption.
        /// </summary>
        public void RefreshShownValue() { }
    }
}
