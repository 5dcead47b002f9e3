/*
 * While enabled, the assigned camera renders with the effect shader as selected by the replacement
 * tag; disabling restores normal rendering.
 */
using UnityEngine;

namespace Rentetor.Tools
{
	public class CameraReplacementShader : MonoBehaviour
	{
		[SerializeField]
		private Camera _camera;

		[SerializeField]
		private Shader _effectShader;

		[SerializeField]
		private string _replacementTag;

		private void OnEnable()
		{
			_camera.SetReplacementShader(_effectShader, _replacementTag);
		}

		private void OnDisable()
		{
			_camera.ResetReplacementShader();
		}
	}
}
