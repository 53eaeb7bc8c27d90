// Stand-in for Unity's UnityEngine.UI.Slider, Scrollbar and ScrollRect.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        /// <summary>
        /// Both bounds are fixed at 0 and 1 here, while Unity's Slider lets them be set.
        /// </summary>
        public float minValue { get; } = 0f;

        public float maxValue { get; } = 1f;

        public float value
        {
            get => _value;
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (_value == clamped)
                {
                    return;
                }
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Scrollbar : Selectable
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        private float _verticalNormalizedPosition;

        // 1 is the top, 0 the bottom.
        public float verticalNormalizedPosition
        {
            get => _verticalNormalizedPosition;
            set => _verticalNormalizedPosition = Mathf.Clamp01(value);
        }
    }
}
