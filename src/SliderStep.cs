/*
 * Snaps a sibling Slider to steps of Period starting at min plus Offset, and lets the exact min
 * and max through. The component listens to the slider while enabled and raises its own event with
 * the snapped value. Writing the snapped value back fires the listener again, which then finds the
 * value on a step and returns.
 */
#nullable enable
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

[RequireComponent(typeof(Slider))]
public class SliderStep : MonoBehaviour
{
	[SerializeField] private float _period = default;
	[SerializeField] private float _offset = default;

	[SerializeField] private Slider.SliderEvent _onValueChanged = default;

	[HideInInspector][SerializeField] private Slider? _slider = default;

	private UnityAction<float>? _onValueChangedCallback = default;

	private Slider Slider => _slider ?? (_slider = GetComponent<Slider>());

	private UnityAction<float> OnValueChangedCallback => _onValueChangedCallback ?? (_onValueChangedCallback = OnValueChanged);

	public float Period
	{
		get => _period;
		set
		{
			_period = value;
			// Re-snaps the current slider value under the new period.
			OnValueChanged(_slider!.value);
		}
	}

	public float Offset
	{
		get => _offset;
		set
		{
			_offset = value;
			OnValueChanged(_slider!.value);
		}
	}

	public UnityEvent<float> onValueChanged => _onValueChanged;

	private void OnEnable()
	{
		Slider.onValueChanged.AddListener(OnValueChangedCallback);
	}

	private void OnDisable()
	{
		Slider.onValueChanged.RemoveListener(OnValueChangedCallback);
	}

	private void OnValueChanged(float value)
	{
		var min = _slider!.minValue;
		var max = _slider.maxValue;

		if (Mathf.Approximately(value, min))
		{
			_slider.value = min;
			onValueChanged.Invoke(min);
			return;
		}
		if (Mathf.Approximately(value, max))
		{
			_slider.value = max;
			onValueChanged.Invoke(max);
			return;
		}

		var offsettedMin = min + _offset;
		// For example, with min 0, Offset 0.5, Period 2 and value 3.8: (3.8 - 0.5) / 2 = 1.65,
		// which rounds to 2, giving 0.5 + 4 = 4.5. That result is then clamped into [min, max].
		var steppedIndex = Mathf.RoundToInt((value - offsettedMin) / _period);

		var midValue = Mathf.Clamp(offsettedMin + (steppedIndex * _period), min, max);
		if (Mathf.Approximately(value, midValue))
			return;

		_slider.value = midValue;
		onValueChanged.Invoke(midValue);
	}

	private bool IsSliderValid(Slider slider)
	{
		return slider.wholeNumbers == false;
	}
}
