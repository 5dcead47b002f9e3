/*
 * Caches the main camera and fetches Camera.main again whenever the cache is missing or not active
 * and enabled. With no main camera, it returns Camera.current, or else SafeGet(0) on
 * Camera.allCameras. The fallback is not cached, so the next call looks for a main camera again.
 */
using UnityEngine;

namespace Rentetor.Tools
{
	public static class CameraUtility
	{
		private static Camera _main;

		public static Camera main
		{
			get
			{
				if (!IsMainValid())
				{
					_main = Camera.main;

					if (_main.IsNull())
					{
						return MainFallback();
					}
				}

				return _main;
			}
		}

		private static bool IsMainValid()
		{
			return _main.IsNotNull() && _main.isActiveAndEnabled;
		}

		private static Camera MainFallback()
		{
			if (Camera.current.IsNotNull())
			{
				return Camera.current;
			}

			return Camera.allCameras.SafeGet(0);
		}
	}
}
