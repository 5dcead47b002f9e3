using UnityEngine;

namespace Rentetor.Tools
{
	using Rentetor.Tools.References;
	using System;
	
	public static class ReferenceExtensions
	{
		/// <summary>
		/// Safely try to get the typed value of a given <see cref="IReference{T}"/>.
		/// </summary>
		public static bool TryGetValue<T, TReference>(this TReference reference, out T value) where TReference : UnityEngine.Object, IReference<T>
		{
			if (reference.IsNull())
			{
				value = default;
				return false;
			}
			value = reference.Value;
			// The value is assigned even when HasValue is false, so callers should check the
			// result before trusting it.
			return reference.HasValue;
		}

		/// <summary>
		/// Safely gets the typed value of a given <see cref="IReference{T}"/>, returning <typeparamref name="T"/>'s default otherwise.
		/// </summary>
		public static T SafeGetValue<T, TReference>(this TReference reference) where TReference : UnityEngine.Object, IReference<T>
		{
			// The success flag is discarded; a null reference or one without a value yields
			// whatever TryGetValue wrote, default for null.
			reference.TryGetValue<T, TReference>(out T result);
			return result;
		}


		/// <summary>
		/// Safely sets the typed value of a given <see cref="IReference{T}"/>, doing nothing otherwise.
		/// </summary>
		public static void SafeSetValue<T, TReference>(this TReference reference, T value) where TReference : UnityEngine.Object, IReference<T>
		{
			if (reference.IsNull()) return;
			reference.Value = value;
		}

		/// <summary>
		/// Safely gets an object from a reference.
		/// </summary>
		public static T SafeGetObject<T>(this Reference<T> reference)
		{
			if (reference == null) return default;
			return reference.Object;
		}

		/// <summary>
		/// Safely gets and pops an object from a reference.
		/// </summary>
		public static T SafePopObject<T>(this Reference<T> reference)
		{
			if (reference == null) return default;
			T result = reference.Object;
			// The value is read before Reset so the caller still gets it while the reference is
			// emptied.
			reference.Reset();
			return result;
		}

		/// <summary>
		/// Safely sets an object to a reference.
		/// </summary>
		public static void SafeSetObject<T>(this Reference<T> reference, T obj)
		{
			if (reference == null) return;
			reference.SetObject(obj);
		}

		/// <summary>
		/// Starts or stops listening safely on a <see cref="Reference"/>.
		/// </summary>
		public static void Listen(this Reference reference, UnityEngine.Object listener, Action callback, bool listen)
		{
			if (reference == null) return;
			reference.Register(listener, callback, listen);
		}

		/// <summary>
		/// Registers an object to a reference, but only if the latter is not null.
		/// </summary>
		public static void RegisterObject<T>(this Reference<T> reference, T obj, bool toggle) where T : class
		{
			if (reference == null) return;
			if (toggle) reference.SetObject(obj);
			else
			{
				// Clearing only when the stored object is obj keeps a later registration by
				// another owner intact.
				if (reference.Object == obj)
				{
					reference.SetObject(null);
				}
			}
		}

		/// <summary>
		/// Registers an object to a reference, but only if the latter is not null.
		/// </summary>
		public static void RegisterObject<T, TReference>(this TReference reference, ref TReference register, T obj, bool toggle) where T : class where TReference : Reference<T>
		{
			// Toggling off, or switching to another reference, first clears obj from the old
			// register; toggling off stops there and leaves the register null.
			if (toggle && register != reference || !toggle)
			{
				register.RegisterObject(obj, false);
				register = null;
				if (!toggle) return;
			}
			// When toggling on with a different or no prior register, the prior register has
			// released obj, so this call re-targets the register onto the new reference and sets
			// obj there.
			register = reference;
			register.RegisterObject(obj, toggle);
		}

		/// <summary>
		/// Registers a <see cref="RectTransform"/> to a <see cref="RectTransformReference"/>.
		/// </summary>
		public static void RegisterObject(this RectTransformReference reference, RectTransform obj, bool toggle)
		{
			if (reference == null) return;
			if (toggle)
			{
				// Re-registering the same object is skipped so SetObject does not fire again.
				if (reference.Object == obj) return;
				reference.SetObject(obj);
			}
			else
			{
				reference.Remove(obj);
			}
		}
	}
}
