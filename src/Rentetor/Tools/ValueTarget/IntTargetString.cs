/*
 * Formats the int as text for a StringTarget in the selected culture. Without _format, it uses a
 * plain culture conversion. With _format but no _id, the int is passed directly as the format
 * argument. With both set, the int goes into a pooled dictionary under the key _id, so the format
 * can refer to it by that name.
 */
using System.Collections.Generic;
using Rentetor.Tools.Localization;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
	public class IntTargetString : IntTarget
	{
		[SerializeField] private LocalizationExtensions.ECultureProvider _culture = LocalizationExtensions.ECultureProvider.Current;
		[SerializeField] private StringTarget _target;
		[SerializeField] private string _id;
		[SerializeField] private string _format;

		protected override void UpdateTarget(int value)
		{
			if (_format.IsNullOrEmpty())
			{
				_target.SafeSetValue(value.ToCulture(_culture));
				return;
			}

			if (_id.IsNullOrEmpty())
			{
				_target.SafeSetValue(_format.LFormatSmart(_culture.GetCulture(), value));
			}
			else
			{
				// The dictionary is borrowed from a pool and returned when the using block ends.
				using (PoolableDictionary<string, int>.Pool(out var arg))
				{
					if(!_id.IsNullOrEmpty())
						arg.Add(_id, value);
					_target.SafeSetValue(_format.LFormatSmart(_culture.GetCulture(), arg));
				}
			}
		}

		public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
		{
			base.FillDrivenProperty(tracked);
			
			tracked.Add((_target, "_valueRef"));
		}
	}
}
