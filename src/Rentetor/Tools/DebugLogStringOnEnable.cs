/*
 * On enable and on disable, logs a composite-format string with the chosen log type and
 * stack-trace option, and uses this component as context. Placeholders {0} to {3} receive real
 * time since startup, frame count, this object's name and transform path. From {4} on, they
 * receive the serialized references in order. An empty format logs nothing, and any formatting
 * exception is caught and logged instead.
 */
using System.Collections.Generic;
using Rentetor.Tools.References;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rentetor.Tools
{
	public class DebugLogStringOnEnable : MonoBehaviour
	{
		[SerializeField]
		private List<Reference> _references;

		[SerializeField]
		private LogType _type;

		[SerializeField]
		private LogOption _option;

		[SerializeField, TextArea(minLines: 3, maxLines : 10)]
		private string _enableFormat;

		[SerializeField, TextArea(minLines: 3, maxLines: 10)]
		private string _disableFormat;

		private object[] _parameters;

		private void OnEnable()
		{
			LogText(_enableFormat);
		}

		private void OnDisable()
		{
			LogText(_disableFormat);
		}

		private void LogText(string format)
		{
			if (format.IsNullOrEmpty())
			{
				return;
			}

			try
			{
				int referencesCount = _references.SafeCount();
				int baseParameterCount = 4;
				// The four fixed values come first, so for example two references give six slots,
				// with the references at indices 4 and 5.
				System.Array.Resize(ref _parameters, baseParameterCount + referencesCount);
				_parameters[0] = Time.realtimeSinceStartupAsDouble;
				_parameters[1] = Time.frameCount;
				_parameters[2] = this.GetName();
				_parameters[3] = transform.GetFullPath();
				for (int i = 0; i < referencesCount; i++)
				{
					_parameters[baseParameterCount + i] = _references[i];
				}

				Debug.LogFormat(_type, _option, this, format, _parameters);
			}
			catch (System.Exception e)
			{
				Debug.LogException(e, this);
			}
		}
	}
}
