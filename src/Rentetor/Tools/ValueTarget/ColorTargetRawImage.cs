/*
 * An empty obsolete subclass that behaves exactly like ColorTargetGraphic.
 */
using System;
namespace Rentetor.Tools.ValueTarget{
	[Obsolete("Use ColorTargetGraphic instead")]
	public class ColorTargetRawImage : ColorTargetGraphic{ }
}
