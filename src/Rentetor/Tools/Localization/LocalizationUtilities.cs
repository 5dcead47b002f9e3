using System;
using System.Collections.Generic;
using System.Diagnostics;
using Rentetor.Extensions.StringExt;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Pseudo;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Scripting.APIUpdating;
using InfoMessageType = Sirenix.OdinInspector.InfoMessageType;

namespace Rentetor.Tools.Localization
{
	using Extensions;
	using Generic;
	using Tools;

	[SafeInitializeOnLoad] // Editor only : https://docs.unity3d.com/ScriptReference/InitializeOnLoadAttribute.html
	public static class LocalizationUtilities
	{
		/// <summary>
		/// Only works from the Editor.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public static void SafeEditorTrySetProjectLocale()
		{
		}

		public static bool ForceUpdateInEditor()
		{
#if UNITY_EDITOR
			return !UnityEditor.EditorApplication.isPlaying || LocalizationSettings.SelectedLocale.IsNull();
#else
            return false;
#endif
		}

		public static Locale SafeGetSelectedLocale()
		{
			Locale locale = LocalizationSettings.SelectedLocale;
			if (locale.IsNotNull()) return locale;

			locale = LocalizationSettings.ProjectLocale;
			if (locale.IsNotNull()) return locale;

			locale = LocalizationSettings.AvailableLocales.Locales.First();
			return locale;
		}

		private static AsyncOperationHandle<IList<StringTable>> _tables = default;
		public static IList<StringTable> GetAllStringTable()
		{
			if (_tables.IsValid())
			{
				if (_tables.IsDone) return _tables.Result;

				return null;
			}

			_tables = LocalizationSettings.StringDatabase.GetAllTables();

			if (_tables.IsDone) return _tables.Result;
			else return null;
		}

		public static SmartFormatter GetFormatter() => LocalizationSettings.StringDatabase.SmartFormatter ?? Smart.Default;

		public static string LFormatSmart(this string format, params object[] args) => GetFormatter().Format(format, args);
		public static string LFormatSmart(this string format, IFormatProvider formatProvider = null, params object[] args) => GetFormatter().Format(formatProvider, format, args);
		public static string LFormatSmart<T>(this string format, string argName, T argValue, IFormatProvider formatProvider = null)
			=> format.LFormatSmart(argName, argValue, null, default(T), null, default(T), null, default(T), null, default(T), null, default(T), formatProvider);

		public static string LFormatSmart<T>(this string format, string argName0, T argValue0, string argName1, T argValue1, IFormatProvider formatProvider = null)
			=> format.LFormatSmart(argName0, argValue0, argName1, argValue1, null, default(T), null, default(T), null, default(T), null, default(T), formatProvider);

		public static string LFormatSmart<T>(this string format, string argName0, T argValue0, string argName1, T argValue1, string argName2, T argValue2, IFormatProvider formatProvider = null)
			=> format.LFormatSmart(argName0, argValue0, argName1, argValue1, argName2, argValue2, null, default(T), null, default(T), null, default(T), formatProvider);

		public static string LFormatSmart<T>(this string format, string argName0, T argValue0, string argName1, T argValue1, string argName2, T argValue2, string argName3, T argValue3, IFormatProvider formatProvider = null)
			=> format.LFormatSmart(argName0, argValue0, argName1, argValue1, argName2, argValue2, argName3, argValue3, null, default(T), null, default(T), formatProvider);

		public static string LFormatSmart<T>(this string format, string argName0, T argValue0, string argName1, T argValue1, string argName2, T argValue2, string argName3, T argValue3, string argName4, T argValue4, IFormatProvider formatProvider = null)
			=> format.LFormatSmart(argName0, argValue0, argName1, argValue1, argName2, argValue2, argName3, argValue3, argName4, argValue4, null, default(T), formatProvider);

		public static string LFormatSmart<T>(this string format, string argName0, T argValue0, string argName1, T argValue1, string argName2, T argValue2, string argName3, T argValue3, string argName4, T argValue4, string argName5, T argValue5, IFormatProvider formatProvider = null)
		{
			if (format.IsNullOrEmpty()) return string.Empty;

			using (PoolableDictionary<string, T>.Pool(out var arguments))
			{
				if (!argName0.IsNullOrEmpty()) arguments.Add(argName0, argValue0);
				if (!argName1.IsNullOrEmpty()) arguments.Add(argName1, argValue1);
				if (!argName2.IsNullOrEmpty()) arguments.Add(argName2, argValue2);
				if (!argName3.IsNullOrEmpty()) arguments.Add(argName3, argValue3);
				if (!argName4.IsNullOrEmpty()) arguments.Add(argName4, argValue4);
				if (!argName5.IsNullOrEmpty()) arguments.Add(argName5, argValue5);

				return GetFormatter().Format(formatProvider, format, arguments);
			}
		}
	}

	[MetadataAttribute(AllowedTypes = MetadataType.SharedStringTableEntry | MetadataType.SharedAssetTableEntry)]
	public abstract class LSharedTableEntryMetadata : IMetadata, ISharedMetadata, ISerializationCallbackReceiver
	{
		[SerializeField, HideInInspector] protected List<long> m_Entries = new(); // IDs of StringTableEntry, used to keep track of which StringTableEntries are using this LTag.
		protected HashSet<long> m_EntriesLookup = new();

		public int Count => m_EntriesLookup.Count;

		public IEnumerable<long> Entries => m_EntriesLookup;

		public bool Contains(long keyId) => m_EntriesLookup.Contains(keyId);

		public bool AddEntry(long keyId) => m_EntriesLookup.Add(keyId);

		public bool RemoveEntry(long keyId) => m_EntriesLookup.Remove(keyId);

		public int AddRange(IEnumerable<long> keys) => m_EntriesLookup.AddRange(keys);

		public int RemoveRange(IEnumerable<long> keys) => m_EntriesLookup.RemoveRange(keys);



		void ISharedMetadata.AddEntry(long keyId) => AddEntry(keyId);

		void ISharedMetadata.RemoveEntry(long keyId) => RemoveEntry(keyId);

		public virtual void OnBeforeSerialize()
		{
			if (m_Entries is null) m_Entries = new();
			else m_Entries.Clear();

			if (m_EntriesLookup.IsNullOrEmpty()) return;

			m_Entries.AddRange(m_EntriesLookup);
			m_Entries.Sort();
		}

		public virtual void OnAfterDeserialize()
		{
			if (m_EntriesLookup is null) m_EntriesLookup = new();
			else m_EntriesLookup.Clear();

			foreach (long entry in m_Entries)
				m_EntriesLookup.Add(entry);
		}
	}

	[MetadataAttribute(AllowedTypes = MetadataType.SharedStringTableEntry | MetadataType.SharedAssetTableEntry)]
	public abstract class LTag : LSharedTableEntryMetadata
	{
	}

	internal sealed class LSharedTableEntryMetadataWrapper : LSharedTableEntryMetadata
	{
		[SerializeReference] private IMetadata _shared = default;
		public IMetadata Shared { get => _shared; private set => _shared = value; }

		public LSharedTableEntryMetadataWrapper(IMetadata metadata)
		{
			Shared = metadata;
		}
	}

	[Serializable]
	[MetadataAttribute(AllowedTypes = MetadataType.SharedStringTableEntry | MetadataType.SharedAssetTableEntry)]
	public class DeleteTag : IMetadata { }

	/// <summary>
	/// This metadata is strictly used by Unity, do not edit it unless you are aware of what you are doing.
	/// </summary>
	[Serializable]
	[HideInInspector]
	[MetadataAttribute(AllowedTypes = MetadataType.StringTableEntry)]
	public class EntryConflict : IMetadata
	{
		[SerializeField, TextAreaAttribute(1, int.MaxValue)] private string _base;
		public string BaseValue { get => _base; set => _base = value; }

		[SerializeField, TextAreaAttribute(1, int.MaxValue)] private string _table;
		public string TableValue { get => _table; set => _table = value; }

		[SerializeField, TextAreaAttribute(1, int.MaxValue)] private string _imported;
		public string ImportedValue { get => _imported; set => _imported = value; }

	}

	[Serializable]
	[MetadataAttribute(AllowedTypes = MetadataType.SharedStringTableEntry | MetadataType.SharedAssetTableEntry)]
	public class IgnoreLocTag : LSharedTableEntryMetadata { }

	[CreateAssetMenu(fileName = "LocalizeVariableDescription.description.asset", menuName = "Rentetor/Localization/LocalizeVariableDescription")]
	public class LocalizeVariableDescription : RentetorScriptableObject
	{
		[SerializeField] private string _smartKey;
		public string SmartKey { get => _smartKey; set => _smartKey = value; }

		private bool ValidateKey(string key, ref string errorMessage, ref InfoMessageType? messageType)
		{
			if (string.IsNullOrWhiteSpace(key))
			{
				messageType = InfoMessageType.Error;
				errorMessage = $"The key can't be empty";
				return false;
			}

			SmartKey = key.ReplaceWhiteSpaces("-");

			if (SmartKey == key) return true;

			messageType = InfoMessageType.Warning;
			errorMessage = $"The key can't contain whitespace.\nThey will be replaced by \"-\" :\n\"{SmartKey}\"";
			return false;
		}
	}

	[Serializable]
	[MetadataAttribute(AllowedTypes = MetadataType.SharedStringTableEntry | MetadataType.SharedAssetTableEntry)]
	[MovedFrom(false, "Rentetor.MetalSlug.PlayerRun.Narration", "PlayerRun", "TableData")]
	public class TableMetadata : IMetadata
	{
		[SerializeField] public SerializedDictionary<string, string> Table = new SerializedDictionary<string, string>();
		
		public override string ToString()
		{
			return Table.Join("\n");
		}
	}

	[Serializable]
	[MetadataAttribute(AllowedTypes = MetadataType.SharedStringTableEntry | MetadataType.SharedAssetTableEntry)]
	public class TrashTag : IMetadata { }

	[Serializable]
	public struct SVariableMetadata : IEquatable<SVariableMetadata>
	{
		[SerializeField] public int Index;
		[SerializeField] public string SmartKey;
		[SerializeField] private string _variableTypeName;
		[SerializeField] private string _sourceTypeName;
		[SerializeField] private LazyLoadReference<LocalizeVariableDescription> _description;
		private Type _variableType;
		private Type _sourceType;

		public Type VariableType { get => GetTypeFromName(_variableTypeName, ref _variableType); set { _variableType = value; _variableTypeName = value?.FullName; } }
		public Type SourceType { get => GetTypeFromName(_sourceTypeName, ref _sourceType); set { _sourceType = value; _sourceTypeName = value?.FullName; } }

		public LocalizeVariableDescription Description { get => _description.asset; set => _description.asset = value; }

		public bool Equals(SVariableMetadata other)
		{
			return Index.Equals(other.Index) &&
				SmartKey == other.SmartKey &&
				_variableTypeName == other._variableTypeName &&
				_sourceTypeName == other._sourceTypeName &&
				Description == other.Description;
		}

		private static Type GetTypeFromName(string typeName, ref Type previous)
		{
			if (typeName.IsNullOrEmpty()) return null;
			if (previous != null && previous.FullName == typeName) return previous;

			return previous = Type.GetType(typeName); // https://docs.microsoft.com/en-us/dotnet/api/system.type.gettype?redirectedfrom=MSDN&view=net-5.0#System_Type_GetType_System_String_
		}
	}

	[Serializable]
	[HideInInspector]
	[MetadataAttribute(AllowedTypes = MetadataType.SharedStringTableEntry | MetadataType.SharedAssetTableEntry)]
	public class UseVariablesMetadata : IMetadata
	{
		[SerializeField] private List<SVariableMetadata> _variables = new List<SVariableMetadata>();
		public List<SVariableMetadata> Variables => _variables;
		
		public bool TryGet(string smartKey, out SVariableMetadata metadata)
		{
			return TryGet(smartKey, out metadata, out _);
		}
		
		public void Add(SVariableMetadata metadata)
		{
			Remove(metadata.SmartKey);
			
			int index = metadata.Index.Clamp(0, _variables.SafeCount());
			
			_variables.Insert(index, metadata);
		}

		public void Remove(string smartKey)
		{
			if (TryGet(smartKey, out _, out int index))
			{
				_variables.RemoveAt(index);
			}
		}

		public void Clear()
		{
			_variables.Clear();
		}

		private bool TryGet(string smartKey, out SVariableMetadata metadata, out int index)
		{
			for (int i = 0; i < _variables.Count; ++i)
			{
				SVariableMetadata meta = _variables[i];
				if (meta.SmartKey == smartKey)
				{
					index = i;
					metadata = meta;
					return true;
				}
			}

			index = -1;
			metadata = default;
			return false;
		}
	}
}
