/*
 * Temporarily reseeds Unity's global Random and puts back the previous state on Dispose, so code
 * inside a using block gets a repeatable sequence. Each constructor saves Random.state before
 * changing it. Seed and SeedState record the starting point and are serialized.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Rentetor.Tools {
	[Serializable]
	public struct RandomScope : IDisposable, IEquatable<int>, IEquatable<Random.State> {
		/// <summary>
		/// Stays false in a default-constructed struct, so disposing one never overwrites
		/// Random.state with an empty backup.
		/// </summary>
		private readonly bool         _init;
		private          bool         _disposed;
		private readonly Random.State backupState;
		[SerializeField]
		private int          _seed;
		[SerializeField]
		private Random.State _seedState;


		public int          Seed      => _seed;
		public Random.State SeedState => _seedState;

		public RandomScope( int seed ) {
			this._disposed = false;
			this._init     = true;

			_seed       = seed;
			backupState = Random.state;
			Random.InitState( seed );
			_seedState = Random.state;
		}

		public RandomScope( Random.State state ) {
			this._disposed = false;
			this._init     = true;
			backupState    = Random.state;
			Random.state   = state;
			_seed          = Random.seed;
			_seedState     = state;
		}

		public void Dispose() {
			// A second Dispose on the same value does nothing.
			if ( !_init || _disposed ) return;
			_disposed  = true;
			Random.state = backupState;
		}

		public bool Equals( int other ) => _seed.Equals( other );
		public bool Equals( Random.State other ) => _seedState.Equals( other );
	}
}
