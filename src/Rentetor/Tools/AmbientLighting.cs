/*
 * Applies a serialized HDR colour to RenderSettings.ambientLight on enable. Setting GlobalColor
 * always stores the value, but it writes to the render settings at once only while this component
 * is active and enabled; otherwise the colour takes effect at the next OnEnable or Apply.
 */
using UnityEngine;

namespace Rentetor.Tools
{
	public class AmbientLighting : MonoBehaviour
	{
		[SerializeField, ColorUsage(showAlpha: true, hdr: true)]
		private Color _globalColor = Color.white;

		private void OnEnable()
		{
			Apply();
		}

		public Color GlobalColor
		{
			get { return _globalColor; }
			set
			{
				if (isActiveAndEnabled)
				{
					RenderSettings.ambientLight = value;
				}
				_globalColor = value;
			}
		}

		public void Apply()
		{
			RenderSettings.ambientLight = _globalColor;
		}

		private void GetCurrentAmbient()
		{
			_globalColor = RenderSettings.ambientLight;
		}

		private void UpdateColorRuntime()
		{
			if (Application.isPlaying)
			{
				Apply();
			}
		}
	}
}
