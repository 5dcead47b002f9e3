/*
 * Keeps a separate random stream saved as a Random.State with a short history, so seeds can be
 * drawn and replayed. Each draw opens a scope built from the stored state, takes one value from
 * Unity's Random, then pushes the state left after the draw as the new current state. The data
 * saves to JSON and loads back through the ISaveable methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Rentetor.Tools
{
	[CreateAssetMenu(fileName = "RandomThreadAsset.asset", menuName = "Rentetor/Random/RandomThreadAsset")]
	public class RandomThreadAsset : RentetorScriptableObject, ISaveable
	{
		public class RandomThreadScope : IDisposable
		{
			private RandomThreadAsset _asset;
			private RandomScope _scope;

			internal bool Used { get; private set; }

			internal RandomThreadScope(RandomThreadAsset asset) => _asset = asset;

			internal void Init(Random.State initState)
			{
				_scope = new RandomScope(initState);
				Used = true;
			}

			public void Dispose()
			{
				// CloseScope runs before the inner scope is disposed, so the pushed Random.state
				// is the one advanced by the draws made inside the scope.
				Used = false;
				_asset.CloseScope(this);
				_scope.Dispose();
			}
		}

		[Serializable]
		private class SavedData
		{
			private const int MaxHistory = 32;

			[SerializeField]
			public int InitialSeed;

			[SerializeField]
			private Random.State CurrentState;

			[SerializeField]
			private List<Random.State> Previous = new List<Random.State>(MaxHistory);

			public void Push(Random.State newState)
			{
				// The history holds at most MaxHistory entries, and the oldest are dropped first:
				// with 32 stored, shift is 1, so one entry is removed before the add.
				int shift = (Previous.Count + 1) - MaxHistory;
				if (shift > 0)
				{
					Previous.RemoveRange(0, shift);
				}
				Previous.Add(CurrentState);
				CurrentState = newState;
			}

			public Random.State Peek()
			{
				return CurrentState;
			}

			public Random.State PeekPrevious()
			{
				if (Previous.IsNullOrEmpty())
				{
					return CurrentState;
				}

				int lastIndex = Previous.Count - 1;
				return Previous[lastIndex];
			}

			public Random.State Pop()
			{
				if (Previous.IsNullOrEmpty())
				{
					return CurrentState;
				}

				int lastIndex = Previous.Count - 1;
				var lastState = Previous[lastIndex];
				Previous.RemoveAt(lastIndex);

				return CurrentState = lastState;
			}

			public void ClearHistory()
			{
				Previous.Clear();
			}
		}

		private SavedData _saved;
		private SavedData Saved => _saved ??= new SavedData();

		private RandomThreadScope _scope;
		private RandomThreadScope Scope => _scope ??= new RandomThreadScope(this);

		public void InitSeed(int seed)
		{
			var saved = Saved;
			saved.InitialSeed = seed;
			using (var scope = new RandomScope(seed))
			{
				saved.Push(Random.state);
			}

			// Push moved the old current state into the history, and clearing it leaves only the
			// freshly seeded state.
			saved.ClearHistory();
		}

		/// <summary>
		/// Pop restores the last previous state before the draw, so this repeats the value drawn
		/// from that state, and the close then pushes it back into the history. With no history, it
		/// draws from the current state, the same as GetRandomSeed.
		/// </summary>
		public int GetRandomSeedPreviousWithPreviousState()
		{
			using (GetScope(Saved.Pop()))
			{
				return Random.Range(int.MinValue, int.MaxValue);
			}
		}

		public int GetRandomSeed()
		{
			using (GetScope(Saved.Peek()))
			{
				return Random.Range(int.MinValue, int.MaxValue);
			}
		}

		public void Clear()
		{

		}

		public void Deserialize(string json)
		{
			var data = JsonUtility.FromJson<SavedData>(json);
			if (data == null)
			{
				return;
			}

			_saved = data;
		}

		public string Serialize()
		{
			// While a scope is open, the draws made so far are recorded before saving.
			if (Scope.Used)
			{
				Saved.Push(Random.state);
			}

			return JsonUtility.ToJson(Saved);
		}

		private RandomThreadScope GetScope(Random.State state)
		{
			if (Scope.Used)
			{
				// Nested use logs an error and returns null. A using block accepts null, so the
				// draw then comes from the global state and nothing is pushed.
				Debug.LogError($"[{name}]There is already on Random Scope used", this);
				return null;
			}

			Scope.Init(state);
			return Scope;
		}

		private void CloseScope(RandomThreadScope scope)
		{
			Saved.Push(Random.state);
		}
	}
}
