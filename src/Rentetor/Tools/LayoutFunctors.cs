/*
 * Reads a RectTransform's layout sizes into plain values. SFunctors bundles three accessors (min,
 * preferred, flexible) for one axis, and LayoutFunctors provides ready-made width and height
 * bundles. Each accessor is resolved through Unity's LayoutUtility.GetLayoutProperty and stored in
 * an SLayoutElementAxis; two axes are paired into an SLayoutElement. Both value structs compare
 * field by field, so two snapshots can be checked for a change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools {
	public readonly struct SFunctors {
		public readonly Func<ILayoutElement, float> min;
		public readonly Func<ILayoutElement, float> prefered;
		public readonly Func<ILayoutElement, float> flexible;

		public SFunctors( Func<ILayoutElement, float> min, Func<ILayoutElement, float> prefered, Func<ILayoutElement, float> flexible ) {
			this.min      = min;
			this.prefered = prefered;
			this.flexible = flexible;
		}
	}

	/// <summary>
	/// One axis of layout sizes, in the same min, preferred, flexible order that SFunctors uses.
	/// </summary>
	public readonly struct SLayoutElementAxis : IEquatable<SLayoutElementAxis> {
		public readonly float min;
		public readonly float prefered;
		public readonly float flexible;

		public SLayoutElementAxis( float min, float prefered, float flexible ) {
			this.min      = min;
			this.prefered = prefered;
			this.flexible = flexible;
		}

		/// <summary>
		/// float.Equals compares exactly, with no tolerance, and unlike == it treats NaN as equal
		/// to NaN.
		/// </summary>
		public bool Equals( SLayoutElementAxis other ) => min.Equals( other.min ) && prefered.Equals( other.prefered ) && flexible.Equals( other.flexible );
	}

	public readonly struct SLayoutElement : IEquatable<SLayoutElement> {
		public readonly SLayoutElementAxis width;
		public readonly SLayoutElementAxis height;

		public SLayoutElement( SLayoutElementAxis width, SLayoutElementAxis height ) {
			this.width  = width;
			this.height = height;
		}

		public bool Equals( SLayoutElement other ) => width.Equals( other.width ) && height.Equals( other.height );
	}

	public static class LayoutFunctors {
		/// <summary>
		/// The constructor arguments are positional, so the accessors must stay in min, preferred,
		/// flexible order or the snapshot fields get swapped.
		/// </summary>
		public static readonly SFunctors width  = new SFunctors( e => e.minWidth, e => e.preferredWidth, e => e.flexibleWidth );
		public static readonly SFunctors height = new SFunctors( e => e.minHeight, e => e.preferredHeight, e => e.flexibleHeight );

		/// <summary>
		/// Unity's LayoutUtility looks at the rect's ILayoutElement components, picks the value
		/// from the highest layoutPriority, and returns defaultValue when none of them supplies
		/// one.
		/// </summary>
		public static float GetLayoutProperty( this RectTransform rect, Func<ILayoutElement, float> property, float defaultValue ) {
			return LayoutUtility.GetLayoutProperty( rect, property, defaultValue );
		}

		/// <summary>
		/// One defaultValue is used for all three properties. For example, with default 0 on a rect
		/// that has no layout element, the result is (0, 0, 0).
		/// </summary>
		public static SLayoutElementAxis GetLayoutProperties( this RectTransform rect, SFunctors axis, float defaultValue ) {
			float min      = rect.GetLayoutProperty( axis.min, defaultValue );
			float prefered = rect.GetLayoutProperty( axis.prefered, defaultValue );
			float flexible = rect.GetLayoutProperty( axis.flexible, defaultValue );

			return new SLayoutElementAxis( min, prefered, flexible );
		}

		public static SLayoutElement GetLayoutProperties( this RectTransform rect, float defaultValue ) {
			SLayoutElementAxis width  = rect.GetLayoutProperties( LayoutFunctors.width, defaultValue );
			SLayoutElementAxis height = rect.GetLayoutProperties( LayoutFunctors.height, defaultValue );

			return new SLayoutElement( width, height );
		}
	}
}
