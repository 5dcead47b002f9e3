/*
 * Extension methods over Unity Localization tables, entries, metadata and Smart Format. Tag and
 * shared-metadata helpers keep two places in step. One is the metadata list on each shared entry.
 * The other is a table-level object that records which entry ids use that metadata: either an
 * LSharedTableEntryMetadata that holds ids itself, or an LSharedTableEntryMetadataWrapper around
 * any other metadata. Reference helpers turn LocalizedString, LocalizedStringHandler,
 * TableReference and TableEntryReference values into string tables, shared table data and entries,
 * and the tag, id-tag and flag methods build on them. Most mutating helpers call RentetorSetDirty
 * on each table or shared table they change. The only static state is the lazily cached key
 * comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Rentetor;
using Rentetor.Tools;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Localization;
using Rentetor.Tools.PropertyDriver;
using Sirenix;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.Localization.SmartFormat.Core.Parsing;
using UnityEngine.Localization.SmartFormat.Core.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rentetor.Tools.Localization
{
    public static class LocalizationExtensions
    {
        /// <summary>
        /// Property name handed to the SDrivenProperty built by GetDrivenPropertySetVariable.
        /// </summary>
        public const string SetVariable = "_variable";

        /// <summary>
        /// Backing field for KeyComparaison; it is null until the property is first read, then
        /// holds one delegate for the rest of the run.
        /// </summary>
        static Comparison<SharedTableData.SharedTableEntry> _keyComparaison;

        #region ----- Metadata -----

        /// <summary>
        /// Looks for metadata of type T from the narrowest scope to the widest, in this order: the
        /// locale entry itself, its shared entry, the locale table, the shared table data, then the
        /// project-wide LocalizationSettings metadata. The first hit that applies wins.
        /// </summary>
        public static bool TryGetSharedMetadata<T>(this TableEntry entry, out T metadata) where T : IMetadata
        {
            // Set before any return so that a null entry leaves the caller with default(T).
            metadata = default(T);
            if (null == entry)
                return false;

            // Metadata on the entry or on its shared entry belongs to that entry, so hits at these
            // two levels need no ContainsEntry check.
            if (TryGetMetadata(entry, out metadata))
                return true;

            if (TryGetMetadata(entry.SharedEntry.Metadata, out metadata))
                return true;

            // Metadata at table, shared-table or settings level may only cover some entries.
            // ContainsEntry decides whether it applies to this entry's key.
            if (TryGetMetadata(entry.Table, out metadata)
            && ContainsEntry(metadata, entry)
            )
                return true;


            SharedTableData table = entry.Table.SharedData;

            if (TryGetMetadata(table.Metadata, out metadata)
            && ContainsEntry(metadata, entry)
            )
                return true;


            if (TryGetMetadata(LocalizationSettings.Metadata, out metadata)
            && ContainsEntry(metadata, entry)
            )
                return true;

            return false;
        }

        public static bool HasSharedMetadata<T>(this TableEntry entry) where T : IMetadata
        {
            return TryGetSharedMetadata<T>(entry, out _);
        }

        public static bool TryGetMetadata<T>(this IMetadataCollection collection, out T metadata) where T : IMetadata
        {
            // Assigns and tests in one expression, so the out value is whatever GetMetadata
            // returned, null included.
            return null != (metadata = collection.GetMetadata<T>());
        }

        /// <summary>
        /// Removes only the first T instance that GetMetadata finds. Returns false when the
        /// collection has none.
        /// </summary>
        public static bool RemoveMetadata<T>(this IMetadataCollection collection) where T : IMetadata
        {
            if (false == TryGetMetadata(collection, out T entry))
                return false;

            return collection.RemoveMetadata(entry);
        }

        /// <summary>
        /// Returns the existing T if there is one. Otherwise it creates a new T with its
        /// parameterless constructor and adds it, so repeated calls yield the same instance.
        /// </summary>
        public static T GetOrCreateMetadata<T>(this IMetadataCollection collection) where T : IMetadata, new()
        {
            if (TryGetMetadata(collection, out T entry))
                return entry;

            collection.AddMetadata(entry = new T());
            return entry;
        }

        /// <summary>
        /// SharedTableEntryMetadata is checked against the TableEntry itself through
        /// IsRegisteredEx. Every other metadata type goes to the key-id overload below.
        /// </summary>
        public static bool ContainsEntry<T>(this T tag, TableEntry entry) where T : IMetadata
        {
            if (null == entry)
                return false;

            if (tag is not SharedTableEntryMetadata sharedMetadata)
                return tag.ContainsEntry(entry.KeyId);

            return sharedMetadata.IsRegisteredEx(entry);
        }

        /// <summary>
        /// A null tag gives false. LSharedTableEntryMetadata answers from its own id set. A plain
        /// SharedTableEntryMetadata cannot be checked by key id alone and gives false. Any other
        /// metadata, such as a Comment on the table, counts as applying to every entry.
        /// </summary>
        public static bool ContainsEntry<T>(this T tag, long keyId) where T : IMetadata
        {
            if (null == tag)
                return false;

            if (tag is LSharedTableEntryMetadata sharedEntryMetadata)
                return sharedEntryMetadata.Contains(keyId);

            if (tag is SharedTableEntryMetadata)
                return false;

            return true;
        }

        /// <summary>
        /// Checks the table's own metadata first, then each entry in order, returning the first
        /// TTag found. AddTag uses this to reuse a single instance across the table instead of
        /// creating one per entry.
        /// </summary>
        public static bool TryGetTag<TTag>(this SharedTableData table, out TTag tag) where TTag : IMetadata
        {
            tag = table.Metadata.GetMetadata<TTag>();
            if (null != tag)
                return true;

            foreach (var entry in table.Entries)
            {
                tag = entry.Metadata.GetMetadata<TTag>();
                if (null != tag)
                    return true;
            }

            tag = default;
            return false;
        }

        public static bool HasTag<TTag>(this SharedTableData.SharedTableEntry entry) where TTag : IMetadata
        {
            // A null entry gives false instead of throwing.
            return entry?.Metadata.HasMetadata<TTag>() ?? false;
        }


        public static bool HasTag<TTag>(this SharedTableData table, long entryId) where TTag : IMetadata
        {
            // GetEntry may return null for an unknown id; the entry overload then answers false.
            return HasTag<TTag>(table.GetEntry(entryId));
        }

        /// <summary>
        /// Attaches TTag to the entry and keeps any id tracking in step. If the entry lacks the
        /// tag, it reuses an instance already on the table or on another entry. Only a brand-new
        /// instance is also added to the table's metadata.
        /// </summary>
        public static void AddTag<TTag>(this SharedTableData table, SharedTableData.SharedTableEntry entry) where TTag : IMetadata, new()
        {
            if (null == entry)
                return;

            // When the entry already has TTag, nothing is attached here; control goes straight to
            // the id registration below.
            if (entry.Metadata.TryGetMetadata<TTag>(out var metadata) == false)
            {
                if (false == table.TryGetTag(out metadata))
                {
                    metadata = new TTag();
                    table.Metadata.AddMetadata(metadata);
                }

                entry.Metadata.AddMetadata(metadata);
                table.RentetorSetDirty();
            }

            // LSharedTableEntryMetadata holds the entry id itself. AddEntry returns true only when
            // the id was new, so the table is marked dirty only on a real change.
            if (metadata is LSharedTableEntryMetadata lSharedTableEntryMetadata)
            {
                if (lSharedTableEntryMetadata.AddEntry(entry.Id))
                    table.RentetorSetDirty();

                return;
            }

            // Only a SharedTableEntryMetadata needs the per-locale work below; any other tag type
            // is done once it is on the entry.
            if (metadata is not SharedTableEntryMetadata sharedTableEntryMetadata)
                return;

            // The shared table's collection GUID converts to a TableReference, and the shared
            // entry's id converts to an id-based entry reference. Together they reach the matching
            // entry in every locale's string table.
            TableReference reference = table.TableCollectionNameGuid;
            TableEntryReference entryReference = entry.GetReference();
            foreach (var stringEntry in reference.SafeGetStringTableEntries(entryReference))
            {
                sharedTableEntryMetadata.RegisterdEx(stringEntry);
                table.RentetorSetDirty();

                // The shared entry's tag records the string entry. The string entry then gets its
                // own table's SharedTableEntryMetadata of type TTag, through the string entry's
                // AddSharedMetadata.
                if (stringEntry.Table.TryGetMetadata(out metadata)
                && metadata is SharedTableEntryMetadata tableMetadata
                )
                {
                    stringEntry.AddSharedMetadata(tableMetadata);
                    stringEntry.Table.RentetorSetDirty();
                }
                else
                {
                    // A string table without a TTag of its own gets a fresh instance here, created
                    // separately for each such table.
                    metadata = new TTag();
                    tableMetadata = metadata as SharedTableEntryMetadata;
                    stringEntry.AddSharedMetadata(tableMetadata);
                    stringEntry.Table.RentetorSetDirty();
                }
            }
        }

        /// <summary>
        /// Resolves the id first. An unknown id gives a null entry, which AddTag ignores.
        /// </summary>
        public static void AddTag<TTag>(this SharedTableData table, long entryId) where TTag : IMetadata, new()
        {
            var entry = table.GetEntry(entryId);
            table.AddTag<TTag>(entry);
        }

        /// <summary>
        /// Removes every TTag instance from the entry, one pass per instance, because the
        /// two-argument RemoveTag takes each one off the entry. CleanTag then drops the table-level
        /// instance if no entry still uses it.
        /// </summary>
        public static void RemoveTag<TTag>(this SharedTableData table, SharedTableData.SharedTableEntry entry) where TTag : IMetadata
        {
            if (null == entry)
                return;

            TTag metadata;
            while (null != (metadata = entry.Metadata.GetMetadata<TTag>()))
            {
                table.RemoveTag<TTag>(entry, metadata);
            }

            table.CleanTag<TTag>();
        }

        /// <summary>
        /// Undoes AddTag for one instance. It takes the tag off the entry, then drops the entry id
        /// from an LSharedTableEntryMetadata or unregisters each locale string entry from a
        /// SharedTableEntryMetadata.
        /// </summary>
        public static void RemoveTag<TTag>(this SharedTableData table, SharedTableData.SharedTableEntry entry, TTag tag) where TTag : IMetadata
        {
            if (entry.Metadata.RemoveMetadata(tag))
                table.RentetorSetDirty();

            if (tag is LSharedTableEntryMetadata lSharedTableEntryMetadata)
            {
                if (lSharedTableEntryMetadata.RemoveEntry(entry.Id))
                    table.RentetorSetDirty();

                return;
            }

            if (tag is not SharedTableEntryMetadata sharedTableEntryMetadata)
                return;

            TableReference reference = table.TableCollectionNameGuid;
            TableEntryReference entryReference = entry.GetReference();
            foreach (var stringEntry in reference.SafeGetStringTableEntries(entryReference))
            {
                stringEntry.RemoveSharedMetadata(sharedTableEntryMetadata);
                table.RentetorSetDirty();

                // After leaving the given tag, the string entry also leaves the TTag on its own
                // string table. If that table has none, it leaves a TTag attached to the string
                // entry itself.
                if (stringEntry.Table.TryGetMetadata(out TTag metadata)
                && metadata is SharedTableEntryMetadata tableMetadata
                )
                {
                    stringEntry.RemoveSharedMetadata(tableMetadata);
                    stringEntry.Table.RentetorSetDirty();
                }
                else if (stringEntry.TryGetMetadata(out metadata)
                && metadata is SharedTableEntryMetadata localMetadata
                )
                {
                    stringEntry.RemoveSharedMetadata(localMetadata);
                    stringEntry.Table.RentetorSetDirty();
                }
            }
        }

        public static void RemoveTag<TTag>(this SharedTableData table, long entryId) where TTag : IMetadata
        {
            var entry = table.GetEntry(entryId);
            table.RemoveTag<TTag>(entry);
        }

        /// <summary>
        /// Cleans only the first TTag instance on the table's metadata. A table without one is left
        /// untouched.
        /// </summary>
        public static void CleanTag<TTag>(this SharedTableData table) where TTag : IMetadata
        {
            var tag = table.Metadata.GetMetadata<TTag>();
            table.CleanTag(tag);
        }

        /// <summary>
        /// Removes a table-level tag that no entry uses any more. For LSharedTableEntryMetadata it
        /// also rebuilds the id set from what the entries actually carry.
        /// </summary>
        public static void CleanTag<TTag>(this SharedTableData table, TTag tag) where TTag : IMetadata
        {
            if (null == tag)
                return;

            if (tag is not LSharedTableEntryMetadata lSharedTableEntryMetadata)
            {
                // A non-tracking tag stays on the table while any entry still holds this exact
                // instance.
                foreach (var entry in table.Entries)
                {
                    if (entry.Metadata.Contains(tag))
                        return;
                }

                if (table.Metadata.RemoveMetadata(tag))
                    table.RentetorSetDirty();

                return;
            }

            int found = 0;
            // toRemove comes from the tag's Entries. Each table entry id is struck off it, so
            // afterwards it holds only ids that match no entry. Example: ids {1,2,9}, entry 1 has
            // the tag, entry 2 does not. The loop keeps 1, removes 2 through RemoveEntry and
            // leaves {9} in toRemove. RemoveRange then drops 9, leaving {1}.
            using (lSharedTableEntryMetadata.Entries.Pool(out var toRemove))
            {
                foreach (var entry in table.Entries)
                {
                    long entryId = entry.Id;
                    toRemove.Remove(entryId);

                    if (entry.Metadata.Contains(tag))
                    {
                        if (lSharedTableEntryMetadata.AddEntry(entryId))
                            table.RentetorSetDirty();

                        ++found;
                        continue;
                    }

                    if (lSharedTableEntryMetadata.RemoveEntry(entry.Id))
                        table.RentetorSetDirty();
                }

                // With at least one user left, only stale ids are dropped. With none, the tag
                // leaves the table's metadata entirely.
                if (found > 0)
                {
                    if (lSharedTableEntryMetadata.RemoveRange(toRemove) > 0)
                        table.RentetorSetDirty();

                    return;
                }

                if (table.Metadata.RemoveMetadata(tag))
                    table.RentetorSetDirty();
            }
        }

        /// <summary>
        /// Every removal also runs CleanTag, so turning a tag off can remove its table-level
        /// instance as well.
        /// </summary>
        public static void SetTag<TTag>(this SharedTableData table, SharedTableData.SharedTableEntry entry, bool toggle) where TTag : IMetadata, new()
        {
            if (toggle)
                table.AddTag<TTag>(entry);
            else
                table.RemoveTag<TTag>(entry);
        }

        /// <summary>
        /// Lazy: the filter runs while the caller enumerates, and it tests only the entries' own
        /// metadata, not the table's.
        /// </summary>
        public static IEnumerable<SharedTableData.SharedTableEntry> EntriesWithTag<TTag>(this SharedTableData table) where TTag : IMetadata
        {
            foreach (var entry in table.Entries)
            {
                if (entry.Metadata.HasMetadata<TTag>() == false)
                    continue;

                yield return entry;
            }
        }

        /// <summary>
        /// Returns whether the handler's shared entry carries TTag. An unresolved handler gives
        /// false.
        /// </summary>
        public static bool GetTag<TTag>(this LocalizedStringHandler handler) where TTag : IMetadata
        {
            if (false == handler.TryGetSharedEntry(out var _, out var sharedEntry))
                return false;

            return sharedEntry.HasTag<TTag>();
        }

        public static void SetTag<TTag>(this LocalizedStringHandler handler, bool toggle) where TTag : IMetadata, new()
        {
            if (false == handler.TryGetSharedEntry(out var sharedTable, out var sharedEntry))
                return;

            sharedTable.SetTag<TTag>(sharedEntry, toggle);
        }

        /// <summary>
        /// An unresolved handler reports None rather than failing.
        /// </summary>
        public static EEntryTagFlags GetTagFlags(this LocalizedStringHandler handler)
        {
            if (false == handler.TryGetSharedEntry(out _, out var sharedEntry))
                return EEntryTagFlags.None;

            return GetTagFlags(sharedEntry);
        }

        /// <summary>
        /// Builds the flag set from six tag types. Example: an entry with TrashTag and
        /// SmartFormatTag yields Trash | IsSmart.
        /// </summary>
        public static EEntryTagFlags GetTagFlags(this SharedTableData.SharedTableEntry entry)
        {
            EEntryTagFlags tags = EEntryTagFlags.None;

            if (entry.HasTag<TrashTag>())
                tags |= EEntryTagFlags.Trash;

            if (entry.HasTag<DeleteTag>())
                tags |= EEntryTagFlags.Deleted;

            if (entry.HasTag<ExcludeEntryFromExport>())
                tags |= EEntryTagFlags.Exclude;

            if (entry.HasTag<IgnoreLocTag>())
                tags |= EEntryTagFlags.Ignore;

            if (entry.HasTag<SmartFormatTag>())
                tags |= EEntryTagFlags.IsSmart;

            if (entry.HasTag<EmptyValidTag>())
                tags |= EEntryTagFlags.EmptyIsValid;

            return tags;
        }

        public static void SetTagFlags(this LocalizedStringHandler handler, EEntryTagFlags tags)
        {
            if (false == handler.TryGetSharedEntry(out var table, out var entry))
                return;

            table.SetTagFlags(entry, tags);
        }

        /// <summary>
        /// Adds or removes each of the six tag types to match its flag. Bits outside these six have
        /// no effect, and every cleared flag still runs RemoveTag and CleanTag.
        /// </summary>
        public static void SetTagFlags(this SharedTableData table, SharedTableData.SharedTableEntry entry, EEntryTagFlags tags)
        {
            table.SetTag<TrashTag>(entry, tags.HasFlag(EEntryTagFlags.Trash));
            table.SetTag<ExcludeEntryFromExport>(entry, tags.HasFlag(EEntryTagFlags.Exclude));
            table.SetTag<DeleteTag>(entry, tags.HasFlag(EEntryTagFlags.Deleted));
            table.SetTag<IgnoreLocTag>(entry, tags.HasFlag(EEntryTagFlags.Ignore));
            table.SetTag<SmartFormatTag>(entry, tags.HasFlag(EEntryTagFlags.IsSmart));
            table.SetTag<EmptyValidTag>(entry, tags.HasFlag(EEntryTagFlags.EmptyIsValid));
        }

        public static void SetTagFlags(this LocalizedStringHandler handler, SFlagsOperation<EEntryTagFlags> operation)
        {
            if (false == handler.TryGetSharedEntry(out var table, out var entry))
                return;

            table.SetTagFlags(entry, operation);
        }

        /// <summary>
        /// Applies the operation to the current flags and writes only when the result differs, so
        /// an unchanged outcome does no tag or dirty work.
        /// </summary>
        public static void SetTagFlags(this SharedTableData table, SharedTableData.SharedTableEntry entry, SFlagsOperation<EEntryTagFlags> operation)
        {
            EEntryTagFlags prev = entry.GetTagFlags();
            EEntryTagFlags next = operation.Compute(prev);

            if (prev == next)
                return;

            table.SetTagFlags(entry, next);
        }

        /// <summary>
        /// An unresolved handler counts as ignored (true), so callers skip entries they cannot
        /// find.
        /// </summary>
        public static bool IsIgnoredByTags(this LocalizedStringHandler handler, EEntryTagFlags ignoredTags = EEntryTagFlags.IgnoreInGameplay)
        {
            if (false == handler.TryGetSharedEntry(out var _, out var sharedEntry))
                return true;

            return sharedEntry.IsIgnoredByTags(ignoredTags);
        }

        public static bool IsIgnoredByTags(this SharedTableData.SharedTableEntry entry, EEntryTagFlags ignoredTags = EEntryTagFlags.IgnoreInGameplay)
        {
            // True when any single bit of ignoredTags is set on the entry, not only when all of
            // them are.
            return (entry.GetTagFlags() & ignoredTags) != EEntryTagFlags.None;
        }

        /// <summary>
        /// Finds the wrapper on the shared collection whose Shared object equals the given metadata
        /// under SafeEquals. The first match wins, and null metadata gives false.
        /// </summary>
        internal static bool TryGetSharedMetadata<TMetadata>(this IMetadataCollection sharedCollection, TMetadata metadata, out LSharedTableEntryMetadataWrapper sharedMetadata) where TMetadata : IMetadata
        {
            if (null == metadata)
            {
                sharedMetadata = null;
                return false;
            }

            foreach (var entry in sharedCollection.MetadataEntries)
            {
                if (entry is LSharedTableEntryMetadataWrapper shardMetaWrapper
                && ((IMetadata)metadata).SafeEquals(shardMetaWrapper.Shared)
                )
                {
                    sharedMetadata = shardMetaWrapper;
                    return true;
                }
            }

            sharedMetadata = null;
            return false;
        }

        /// <summary>
        /// Collects TMetadata placed directly on the table plus the contents of any wrapper of that
        /// type. They are appended to the caller's collection, skipping nulls and items it already
        /// holds.
        /// </summary>
        public static void FillSharedMetadatas<TMetadata>(this SharedTableData table, ICollection<TMetadata> metadatas) where TMetadata : IMetadata
        {
            using (PoolableList<TMetadata>.Pool(out var outputList))
            using (PoolableList<LSharedTableEntryMetadataWrapper>.Pool(out var wrappers))
            {
                table.Metadata.GetMetadatas(outputList);
                table.Metadata.GetMetadatas(wrappers);

                foreach (var wrapper in wrappers)
                {
                    var content = wrapper.Shared;
                    if (content is TMetadata result)
                    {
                        outputList.Add(result);
                    }
                }

                metadatas.AddRangeNotNullNoDuplicate(outputList);
            }
        }

        /// <summary>
        /// Does nothing when the entry's presence of this exact instance already matches toggle.
        /// Otherwise it adds or removes the instance and marks the table dirty.
        /// </summary>
        public static void SetSharedMetadata<TMetadata>(this SharedTableData table, SharedTableData.SharedTableEntry entry, TMetadata metadata, bool toggle) where TMetadata : IMetadata
        {
            if (entry.Metadata.Contains(metadata) == toggle)
                return;

            if (toggle)
                table.AddSharedMetadata(entry, metadata);
            else
                table.RemoveSharedMetadata(entry, metadata);

            table.RentetorSetDirty();
        }

        public static void AddSharedMetadata<TMetadata>(this SharedTableData table, SharedTableData.SharedTableEntry entry, TMetadata metadata) where TMetadata : IMetadata
        {
            table.Metadata.AddSharedMetadata(entry.Metadata, entry.Id, metadata);
        }

        /// <summary>
        /// LSharedTableEntryMetadata tracks entry ids itself and is stored on both the entry and
        /// the table. Any other metadata goes into the entry and is counted in a wrapper on the
        /// table. The wrapper, existing or new, gets the entry id added.
        /// </summary>
        public static void AddSharedMetadata<TMetadata>(this IMetadataCollection sharedCollection, IMetadataCollection entryCollection, long entryId, TMetadata metadata) where TMetadata : IMetadata
        {
            if (null == metadata)
                return;

            if (metadata is LSharedTableEntryMetadata lSharedTableEntryMetadata)
            {
                // AddEntry returns true only for a new id; only then is the instance attached to
                // the entry collection.
                if (lSharedTableEntryMetadata.AddEntry(entryId))
                    entryCollection.AddMetadata(lSharedTableEntryMetadata);

                // The table holds a single reference to the tracking instance, however many
                // entries use it.
                if (sharedCollection.Contains(lSharedTableEntryMetadata))
                    return;

                sharedCollection.AddMetadata(lSharedTableEntryMetadata);

                return;
            }

            // Other metadata is counted through a wrapper. The first entry creates it and later
            // entries add their ids to the same wrapper.
            if (sharedCollection.TryGetSharedMetadata(metadata, out LSharedTableEntryMetadataWrapper wrapper))
            {
                wrapper.AddEntry(entryId);
            }
            else
            {
                wrapper = new LSharedTableEntryMetadataWrapper(metadata);
                wrapper.AddEntry(entryId);
                sharedCollection.AddMetadata(wrapper);
            }

            // The entry itself receives the raw metadata once, never a second copy.
            if (false == entryCollection.Contains(metadata))
                entryCollection.AddMetadata(metadata);
        }

        /// <summary>
        /// Automatically unregister a<see cref="SharedTableEntryMetadata"/> if the count == 0
        /// </summary>
        public static bool RemoveSharedMetadata<TMetadata>(this SharedTableData table, SharedTableData.SharedTableEntry entry, TMetadata metadata) where TMetadata : IMetadata
        {
            return table.Metadata.RemoveSharedMetadata(entry.Metadata, entry.Id, metadata);
        }

        /// <summary>
        /// Automatically unregister a<see cref="SharedTableEntryMetadata"/> if the count == 0
        /// </summary>
        public static bool RemoveSharedMetadata<TMetadata>(this IMetadataCollection sharedCollection, IMetadataCollection entryCollection, long entryId, TMetadata metadata) where TMetadata : IMetadata
        {
            // change collects every step's result, so the return is true if anything at all was
            // removed.
            bool change = false;

            if (null == metadata)
                return change;

            if (metadata is LSharedTableEntryMetadata lSharedTableEntryMetadata)
            {
                change |= lSharedTableEntryMetadata.RemoveEntry(entryId);
                change |= entryCollection.RemoveMetadata(lSharedTableEntryMetadata);

                // The tracking instance stays on the table while other entries are still
                // registered, and leaves it when its count reaches zero.
                if (lSharedTableEntryMetadata.Count > 0)
                    return change;

                change |= sharedCollection.RemoveMetadata(lSharedTableEntryMetadata);
                return change;
            }

            // A wrapper whose count falls to zero or below is removed from the table. The metadata
            // is then taken off the entry whether or not a wrapper was found.
            if (sharedCollection.TryGetSharedMetadata(metadata, out LSharedTableEntryMetadataWrapper wrapper))
            {
                change |= wrapper.RemoveEntry(entryId);
                if (wrapper.Count <= 0)
                    change |= sharedCollection.RemoveMetadata(wrapper);
            }

            change |= entryCollection.RemoveMetadata(metadata);
            return change;
        }

        /// <summary>
        /// Repeats until the entry has no TMetadata left, marking the table dirty after each
        /// removal.
        /// </summary>
        public static void RemoveAllSharedMetadata<TMetadata>(this SharedTableData table, SharedTableData.SharedTableEntry entry) where TMetadata : IMetadata
        {
            TMetadata metadata;
            while (null != (metadata = entry.Metadata.GetMetadata<TMetadata>()))
            {
                table.RemoveSharedMetadata(entry, metadata);
                table.RentetorSetDirty();
            }
        }

        /// <summary>
        /// Scans the table's metadata for a TIdTag whose Id equals id with ordinal string equality.
        /// The first match wins.
        /// </summary>
        public static bool TryGetIdTag<TIdTag>(this SharedTableData table, string id, out TIdTag tag) where TIdTag : IdTag
        {
            var metadatas = table.Metadata.MetadataEntries;
            foreach (var metadata in metadatas)
            {
                if (metadata is TIdTag temp
                && temp.Id == id
                )
                {
                    tag = temp;
                    return true;
                }
            }

            tag = default;
            return false;
        }

        public static bool TryGetIdTag<TIdTag>(this SharedTableData.SharedTableEntry entry, out string id, out TIdTag tag) where TIdTag : IdTag
        {
            // Null entry or null metadata list gives false with a null id.
            tag = entry?.Metadata?.GetMetadata<TIdTag>();
            id = tag?.Id;
            return null != tag;
        }

        /// <summary>
        /// Entries set to the same id share one tag instance, found on the table before any new one
        /// is created. Unlike TrySetIdTag, this does not mark the table dirty.
        /// </summary>
        public static void AddIdTag<TIdTag>(this SharedTableData table, SharedTableData.SharedTableEntry entry, string id, out TIdTag tag) where TIdTag : IdTag, new()
        {
            long entryId = entry.Id;
            if (false == table.TryGetIdTag(id, out tag))
                tag = IdTag.Create<TIdTag>(id);

            table.Metadata.AddSharedMetadata(entry.Metadata, entryId, tag);
        }

        /// <summary>
        /// A null or whitespace id clears every TIdTag from the entry and returns false. Setting
        /// the id the entry already has returns true without changes. Otherwise the old tag is
        /// detached first, so the entry never holds two ids.
        /// </summary>
        public static bool TrySetIdTag<TIdTag>(this SharedTableData table, SharedTableData.SharedTableEntry entry, string id, out TIdTag tag) where TIdTag : IdTag, new()
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                table.RemoveAllSharedMetadata<TIdTag>(entry);
                tag = default;
                return false;
            }

            if (entry.TryGetIdTag(out var oldId, out tag))
            {
                // The entry already has an id.
                if (oldId == id)
                    return true;

                // Remove old id tag.
                table.RemoveSharedMetadata(entry, tag);
            }

            // Get idTag if already created.
            long entryId = entry.Id;
            // Example: moving an entry from "A" to "B" drops its id from A's tracking (removing it
            // at zero users), then attaches B, reusing an existing B tag if another entry already
            // has it.
            if (false == table.TryGetIdTag(id, out tag))
                tag = IdTag.Create<TIdTag>(id); // Create a new id Tag.

            table.Metadata.AddSharedMetadata(entry.Metadata, entryId, tag);
            table.RentetorSetDirty();

            return true;
        }

        /// <summary>
        /// Yields the matching entry from each locale's string table and skips tables that lack it.
        /// </summary>
        public static IEnumerable<StringTableEntry> SafeGetStringTableEntries(this TableReference reference, TableEntryReference entryReference)
        {
            foreach (var table in reference.SafeGetStringTables())
            {
                var entry = table.GetEntryFromReference(entryReference);
                if (entry is not null)
                    yield return entry;
            }
        }

        public static IEnumerable<StringTable> SafeGetStringTables(this TableReference reference)
        {
            return reference.GetStringTable();
        }

        /// <summary>
        /// An iterator: locales are read only when enumeration starts. The pooled set made from
        /// them is released when enumeration ends or the enumerator is disposed, so callers should
        /// finish or dispose it.
        /// </summary>
        public static IEnumerable<StringTable> GetStringTable(this TableReference reference)
        {
            var localeCollection = LocalizationSettings.Instance.GetAvailableLocales().Locales;
            using (localeCollection.PoolHash(out var locales))
            {
                foreach (var locale in locales)
                {
                    if (reference.TryGetTable(out var table, locale))
                        yield return table;
                }
            }
        }

        public static TableReference GetTableReference(this LocalizedStringHandler handler)
        {
            return handler?.LocalizedString?.TableReference ?? default;
        }

        /// <summary>
        /// An empty reference returns false without querying the database. A null locale lets the
        /// string database use its current locale.
        /// </summary>
        public static bool TryGetTable(this TableReference reference, out StringTable table, Locale locale = null)
        {
            table = null;
            if (reference.ReferenceType == TableReference.Type.Empty)
                return false;

            table = LocalizationSettings.StringDatabase.GetTable(reference, locale);
            return table.IsNotNull();
        }

        /// <summary>
        /// The default identifier (no code) stands for no locale.
        /// </summary>
        public static bool IsDefault(this LocaleIdentifier localeIdentifier) => string.IsNullOrEmpty(localeIdentifier.Code);

        public static bool TryGetLocale(this LocaleIdentifier localeIdentifier, out Locale locale)
        {
            locale = LocalizationSettings.AvailableLocales.GetLocale(localeIdentifier);
            return locale.IsNotNull();
        }

        /// <summary>
        /// Shared table data is the same for every locale, so any table resolved with a null locale
        /// supplies it.
        /// </summary>
        public static bool TryGetSharedTable(this TableReference reference, out SharedTableData shared)
        {
            shared = null;
            if (reference.ReferenceType == TableReference.Type.Empty)
                return false;

            StringTable table = LocalizationSettings.StringDatabase.GetTable(reference, null);
            shared = table.Safe()?.SharedData;
            return shared.IsNotNull();
        }

        /// <summary>
        /// Id references succeed immediately with their KeyId, without checking that the table
        /// contains it. Name references are resolved through the shared table. Empty and unknown
        /// types give false.
        /// </summary>
        public static bool TryGetIdByReference(this SharedTableData sharedTable, TableEntryReference entryReference, out long entryId)
        {
            entryId = entryReference.KeyId;
            switch (entryReference.ReferenceType)
            {
                case TableEntryReference.Type.Name:
                    if (sharedTable.IsNull())
                        return false;

                    SharedTableData.SharedTableEntry sharedEntry = sharedTable.GetEntryFromReference(entryReference);
                    if (null == sharedEntry)
                        return false;

                    entryId = sharedEntry.Id;
                    return true;

                case TableEntryReference.Type.Id:
                    return true;

                case TableEntryReference.Type.Empty:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes IsSmart only when it actually changes; a null entry is ignored.
        /// </summary>
        public static void SafeSetIsSmart(this StringTableEntry entry, bool isSmart)
        {
            if (null == entry)
                return;

            if (entry.IsSmart == isSmart)
                return;

            entry.IsSmart = isSmart;
        }

        /// <summary>
        /// Queries the string database with the given locale and fallback behavior. True only when
        /// an entry was found, possibly through fallback.
        /// </summary>
        public static bool TryGetTableEntry(this LocalizedString reference, out LocalizedDatabase<StringTable, StringTableEntry>.TableEntryResult entry, Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            entry = default;

            if (reference.IsEmpty)
                return false;

            entry = LocalizationSettings.StringDatabase.GetTableEntry(reference.TableReference, reference.TableEntryReference, locale, fallbackBehavior);

            return entry.Entry != null;
        }

        public static bool TryGetTable(this LocalizedString reference, out StringTable table, Locale locale = null)
        {
            table = null;
            if (reference.TableReference.ReferenceType == TableReference.Type.Empty)
                return false;

            table = LocalizationSettings.StringDatabase.GetTable(reference.TableReference, locale);
            return table.IsNotNull();
        }

        /// <summary>
        /// Goes through the table of the current locale, since TryGetTable is called without a
        /// locale.
        /// </summary>
        public static bool TryGetSharedData(this LocalizedString reference, out SharedTableData sharedData)
        {
            sharedData = null;

            if (false == reference.TryGetTable(out var table))
                return false;

            sharedData = table.SharedData;

            return sharedData.IsNotNull();
        }

        public static bool TryGetSharedEntry(this LocalizedString reference, out SharedTableData.SharedTableEntry sharedEntry)
        {
            if (false == reference.TryGetSharedData(out var table))
            {
                sharedEntry = null;
                return false;
            }

            sharedEntry = table.GetEntryFromReference(reference.TableEntryReference);
            return sharedEntry != null;
        }

        /// <summary>
        /// Same lookup as the LocalizedString overload, but also returns the shared table, which
        /// the tag setters need.
        /// </summary>
        public static bool TryGetSharedEntry(this LocalizedStringHandler handler, out SharedTableData sharedTable, out SharedTableData.SharedTableEntry sharedEntry)
        {
            var reference = handler.LocalizedString;
            if (false == reference.TryGetSharedData(out sharedTable))
            {
                sharedEntry = null;
                return false;
            }

            sharedEntry = sharedTable.GetEntryFromReference(reference.TableEntryReference);
            return sharedEntry != null;
        }

        /// <summary>
        /// A null handler or null LocalizedString gives false.
        /// </summary>
        public static bool TryGetSharedMetadata<T>(this LocalizedStringHandler handler, out T metadata) where T : IMetadata
        {
            metadata = default;
            return handler?.LocalizedString?.TryGetSharedMetadata(out metadata) ?? false;
        }

        public static bool TryGetTag<T>(this LocalizedStringHandler handler, out string id) where T : IdTag
        {
            return handler.TryGetTag<T>(out id, out _);
        }

        /// <summary>
        /// Looks only at the shared entry's metadata through the LocalizedString overload below,
        /// not at the wider scopes of the TableEntry overload.
        /// </summary>
        public static bool TryGetTag<T>(this LocalizedStringHandler handler, out string id, out T idTag) where T : IdTag
        {
            idTag = default;
            bool found = handler?.LocalizedString?.TryGetSharedMetadata(out idTag) ?? false;
            id = idTag?.Id;

            return found;
        }

        /// <summary>
        /// Unlike the TableEntry overload, this checks only the shared entry's own metadata, with
        /// no table-level or settings-level fallback.
        /// </summary>
        public static bool TryGetSharedMetadata<T>(this LocalizedString reference, out T metadata) where T : IMetadata
        {
            metadata = default(T);
            if (false == reference.TryGetSharedEntry(out var sharedEntry))
                return false;

            metadata = sharedEntry.Metadata.GetMetadata<T>();
            return null != metadata;
        }

        /// <summary>
        /// Appends the current-locale entry's metadata first, then the shared entry's. An instance
        /// present at both levels appears twice.
        /// </summary>
        public static void FillAllEntryMetadata<T>(this LocalizedString reference, IList<T> metadatas) where T : IMetadata
        {
            if (null == reference)
                return;

            reference.FillEntryMetadata(metadatas);
            reference.FillSharedEntryMetadata(metadatas);
        }

        public static void FillEntryMetadata<T>(this LocalizedString reference, IList<T> metadatas) where T : IMetadata
        {
            if (false == reference.TryGetTableEntry(out var table))
                return;

            using (PoolableList<T>.Pool(out var outputList))
            {
                table.Entry.GetMetadatas(outputList);
                metadatas.AddRange(outputList);
            }
        }

        public static void FillSharedEntryMetadata<T>(this LocalizedString reference, IList<T> metadatas) where T : IMetadata
        {
            if (false == reference.TryGetSharedEntry(out var sharedEntry))
                return;

            using (PoolableList<T>.Pool(out var outputList))
            {
                sharedEntry.Metadata.GetMetadatas(outputList);
                metadatas.AddRange(outputList);
            }
        }

        /// <summary>
        /// The id converts to an id-type entry reference.
        /// </summary>
        public static TableEntryReference GetReference(this SharedTableData.SharedTableEntry sharedEntry)
        {
            return sharedEntry.Id;
        }

        public static bool IsValid(this LocalizedStringHandler handler)
        {
            var reference = handler?.LocalizedString;
            return reference is not null && reference.TryGetSharedEntry(out _);
        }

        /// <summary>
        /// Table references are compared through their string conversions. Entries are compared by
        /// KeyId as they stand, without resolving name references to ids.
        /// </summary>
        public static bool Match(this LocalizedStringHandler handler, TableReference table, TableEntryReference entry)
        {
            var reference = handler?.LocalizedString;
            if (null == reference)
                return false;

            if ((string)reference.TableReference == (string)table)
                return reference.TableEntryReference.KeyId == entry.KeyId;

            return false;
        }

        /// <summary>
        /// An existing LocalizedString is changed in place, so anything holding that same object
        /// sees the new references.
        /// </summary>
        public static void Set(this LocalizedStringHandler handler, TableReference table, TableEntryReference entry)
        {
            var reference = handler?.LocalizedString;
            if (null == reference)
            {
                handler.LocalizedString = new LocalizedString(table, entry);
                return;
            }

            reference.TableReference = table;
            reference.TableEntryReference = entry;
        }

        /// <summary>
        /// A name reference returns its key directly. An id reference needs the shared entry
        /// lookup, and gives null when that fails.
        /// </summary>
        public static string GetKey(this LocalizedStringHandler handler)
        {
            TableEntryReference reference = handler.GetEntryReference();
            if (reference.ReferenceType == TableEntryReference.Type.Name)
                return reference.Key;

            if (null == handler)
                return null;

            if (false == handler.LocalizedString.TryGetSharedEntry(out var entry))
                return null;

            return entry?.Key;
        }

        public static TableEntryReference GetEntryReference(this LocalizedStringHandler handler)
        {
            return handler?.LocalizedString?.TableEntryReference ?? default;
        }

        public static SDrivenProperty GetDrivenPropertySetVariable(this LocalizeStringVariable target)
        {
            return new(target, SetVariable, false);
        }

        public static void CopyReferenceTo(this LocalizedStringHandler source, LocalizedStringHandler target)
        {
            if (target is null || source is null)
                return;

            target.Set(source.GetTableReference(), source.GetEntryReference());
        }

        /// <summary>
        /// The copy gets the same table and entry references and SupportOverrides; nothing else
        /// from the source is carried over.
        /// </summary>
        public static LocalizedStringHandler CreateCopy(this LocalizedStringHandler source)
        {
            if (source is null)
                return null;

            return new LocalizedStringHandler(source.GetTableReference(), source.GetEntryReference())
            {
                SupportOverrides = source.SupportOverrides
            };
        }

        /// <summary>
        /// Returns default when the target is null or its variable is not a T.
        /// </summary>
        public static T SafeGetVariable<T>(this LocalizeStringVariable variable) where T : IVariable
        {
            if (variable.IsNull())
                return default;

            if (variable.Variable is T result)
                return result;

            return default;
        }

        public static IVariable SafeGetVariable(this LocalizeStringVariable variable)
        {
            if (variable.IsNull())
                return default;

            return variable.Variable;
        }

        public static void SafeSetValue<T>(this LocalizeStringVariable variable, T value)
        {
            if (variable.IsNull())
                return;

            variable.SetValue(value);
        }

        public static void SafeSetPersistentVariable<T>(this LocalizeStringVariable variable, T value) where T : IVariable
        {
            if (variable.IsNull())
                return;

            variable.SetPersistentVariable(value);
        }

        /// <summary>
        /// Only the concrete FormattingInfo exposes Parent; other implementations give null.
        /// </summary>
        public static IFormattingInfo GetParent(this IFormattingInfo formattingInfo)
        {
            return (formattingInfo as FormattingInfo)?.Parent;
        }

        /// <summary>
        /// Does nothing for implementations other than FormattingInfo.
        /// </summary>
        public static void OverrideCurrentValue(this IFormattingInfo formattingInfo, object value)
        {
            if (formattingInfo is FormattingInfo f)
                f.CurrentValue = value;
        }

        /// <summary>
        /// Parses the text with the active formatter's parser and its non-empty extension names.
        /// HasNested is set on the result so that GetFormatItem(Format) returns it as is.
        /// </summary>
        public static Format GetFormatItem(this IFormattingInfo formattingInfo, string toParse)
        {
            var formatter = formattingInfo.FormatDetails.Formatter;
            var format = formatter.Parser.ParseFormat(toParse, formatter.GetNotEmptyFormatterExtensionNames());
            format.HasNested = true;

            return format;
        }

        public static Format GetFormatItem(this IFormattingInfo formattingInfo)
        {
            // Passes the current Format object, so this resolves to the Format overload below, not
            // the string parser.
            return GetFormatItem(formattingInfo, formattingInfo.Format);
        }

        /// <summary>
        /// Null gives a parsed empty "{}" placeholder. A format already marked HasNested is
        /// returned unchanged. Otherwise the format is wrapped in a new nested Format holding one
        /// placeholder that formats it with the current placeholder's formatter name and options.
        /// </summary>
        public static Format GetFormatItem(this IFormattingInfo formattingInfo, Format itemFormat = null)
        {
            var formatter = formattingInfo.FormatDetails.Formatter;
            if (null == itemFormat)
                return GetFormatItem(formattingInfo, "{}");

            if (false == itemFormat.HasNested)
            {
                // Parsing "{}" is a way to obtain a fresh Format and Placeholder pair. If no
                // placeholder comes out, the bare parsed format is returned.
                var newFormat = formatter.Parser.ParseFormat("{}", formatter.GetNotEmptyFormatterExtensionNames());

                var settings = formatter.Settings;
                if (false == newFormat.TryPopItem(out Placeholder placeholder))
                    return newFormat;

                // The new format is emptied and re-initialized against itemFormat, spanning
                // itemFormat's start and end indices. The placeholder is re-initialized inside it
                // over the same span.
                Clear(settings, newFormat);
                newFormat.Init(settings, itemFormat, itemFormat.startIndex, itemFormat.endIndex);
                newFormat.HasNested = true;

                placeholder.Clear();
                placeholder.Init(settings, newFormat, itemFormat.startIndex, itemFormat.endIndex);
                placeholder.Format = itemFormat;
                // Depth 0 and the copied formatter name and options make the wrapped format render
                // as the current placeholder would.
                placeholder.NestedDepth = 0;
                placeholder.FormatterName = formattingInfo.Placeholder.FormatterName;
                placeholder.FormatterOptions = formattingInfo.Placeholder.FormatterOptions;

                newFormat.Items.Add(placeholder);
                itemFormat = newFormat;
                return itemFormat;
            }

            return itemFormat;
        }

        /// <summary>
        /// Removes and returns the first item of type T, so the list loses that item. Returns false
        /// and leaves the list unchanged when none matches.
        /// </summary>
        static bool TryPopItem<T>(this Format format, out T pop) where T : FormatItem
        {
            var formatItems = format.Items;
            for (int i = 0; i < formatItems.Count; i++)
            {
                if (formatItems[i] is T item)
                {
                    formatItems.RemoveAt(i);
                    pop = item;
                    return true;
                }
            }

            pop = default;
            return false;
        }

        /// <summary>
        /// Resets the item to an empty base string at 0..0 while keeping its parent. Children whose
        /// Parent is not this item are dropped, and the rest are cleared recursively.
        /// </summary>
        static void Clear(SmartSettings settings, FormatItem item)
        {
            var parent = item.Parent;
            item.Clear();
            item.Init(settings, parent, string.Empty, 0, 0);

            if (item is Format itemFormat)
            {
                var formatItems = itemFormat.Items;
                // Walks backwards so that RemoveAt does not shift items that have not been visited
                // yet.
                for (int i = formatItems.Count - 1; i >= 0; i--)
                {
                    var child = formatItems[i];
                    if (item != child.Parent)
                    {
                        formatItems.RemoveAt(i);
                        continue;
                    }

                    Clear(settings, child);
                }
            }
        }

        /// <summary>
        /// A null or empty comment removes the Comment metadata. Otherwise the existing Comment is
        /// updated, or a new one is added.
        /// </summary>
        public static void SetComment<TMetadataCollection>(this TMetadataCollection entry, string comment) where TMetadataCollection : IMetadataCollection
        {
            var commentMetadata = entry.GetMetadata<Comment>();
            if (string.IsNullOrEmpty(comment))
            {
                if (commentMetadata is not null)
                    entry.RemoveMetadata(commentMetadata);

                return;
            }

            if (commentMetadata is null)
            {
                Comment metadata = new Comment();
                metadata.CommentText = comment;
                entry.AddMetadata(metadata);
                return;
            }

            commentMetadata.CommentText = comment;
        }

        /// <summary>
        /// If the operation completes synchronously, the result is returned at once. Otherwise
        /// result is empty and the caller keeps asyncOp to wait on.
        /// </summary>
        public static bool TryGetLocalizedStringAsync(this LocalizedStringHandler handler, out string result, out AsyncOperationHandle<string> asyncOp)
        {
            asyncOp = handler.GetLocalizedStringAsync();
            bool done = asyncOp.IsDone;
            result = done ? asyncOp.Result : string.Empty;

            return done;
        }

        public static AsyncOperationHandle<string> GetLocalizedStringAsync(this LocalizedStringHandler handler)
        {
            return handler.LocalizedString.GetLocalizedStringAsync();
        }

        /// <summary>
        /// A coroutine that stores the string into the wrapper. A completed operation is read
        /// without yielding; otherwise the handle is yielded so the coroutine waits for it.
        /// </summary>
        public static IEnumerator GetLocalizedStringAsync(this LocalizedStringHandler handler, PoolableWrapper<string> value)
        {
            var asyncOperation = handler.GetLocalizedStringAsync();
            if (asyncOperation.IsDone)
            {
                value.value = asyncOperation.Result;
                yield break;
            }

            yield return asyncOperation;
            value.value = asyncOperation.Result;
        }

        /// <summary>
        /// Prefix match with string.StartsWith, which uses the current culture. An empty prefix
        /// matches every entry, and entries already in the list are not added again.
        /// </summary>
        public static void FillByKey(this SharedTableData table, string keyStartWith, List<SharedTableData.SharedTableEntry> entries)
        {
            foreach (SharedTableData.SharedTableEntry sharedEntry in table.Entries)
            {
                if (sharedEntry.Key.StartsWith(keyStartWith))
                    entries.AddNotNullNoDuplicate(sharedEntry);
            }
        }

        /// <summary>
        /// Created once and reused. string.CompareTo is culture-sensitive, so the sort order can
        /// vary with the current culture.
        /// </summary>
        public static Comparison<SharedTableData.SharedTableEntry> KeyComparaison => _keyComparaison ??= (a, b) =>
        {
            return a.Key.CompareTo(b.Key);
        };

        public static void SortByKey(this List<SharedTableData.SharedTableEntry> entries)
        {
            entries.Sort(KeyComparaison);
        }

        /// <summary>
        /// Unwraps input until it stops changing, registering each level as a format-cache trigger
        /// on the way. value ends as the innermost value. Returns true if at least one unwrap
        /// happened. Example: a nested wrapper around a variable whose source value is 5 ends with
        /// value 5 and true.
        /// </summary>
        public static bool TryGetSourceValueRecursively<T>(this ISelectorInfo selector, T input, out object value)
        {
            value = input;
            // Listening for changes
            if (selector.TryGetCache(out var formatCache))
            {
                // IVariableValueChanged inputs are added directly without duplicates; IUpdateable
                // inputs are wrapped through AddTrigger.
                if (input is IVariableValueChanged variableValueChanged)
                    formatCache.VariableTriggers.AddNotNullNoDuplicate(variableValueChanged);
                else if (input is IUpdateable asStageListener)
                    formatCache.AddTrigger(asStageListener);
            }

            // A nested variable that is also a variable goes through its own GetSourceValue below,
            // which may wrap what it nests (a LocalizeStringVariable's style and link).
            if (input is INestedVariable nestedVariable && input is not IVariable)
            {
                var nestedValue = nestedVariable.Variable;
                if (false == value.SafeEquals(nestedValue))
                    return selector.TryGetSourceValueRecursively(nestedValue, out value) || true;
            }

            // Checked after the nesting step, so nested unwrapping still happens when selector is
            // null.
            if (null == selector)
                return false;

            if (input is IVariable variable)
            {
                value = variable.GetSourceValue(selector);
                // Recurses only when the source value differs from the variable, which stops a
                // variable that returns itself from looping.
                if (false == ((object)input).SafeEquals(value))
                    return selector.TryGetSourceValueRecursively(value, out value) || true;
            }

            return false;
        }

        public static bool TryGetCache(this ISelectorInfo selector, out FormatCache formatCache)
        {
            formatCache = selector?.FormatDetails?.FormatCache;
            return formatCache != null;
        }

        public static bool TryGetCache(this IFormattingInfo formatInfo, out FormatCache formatCache)
        {
            formatCache = formatInfo?.FormatDetails?.FormatCache;
            return formatCache != null;
        }

        /// <summary>
        /// Wraps the updateable in a pooled trigger. The cast makes the call bind to the
        /// non-generic overload below.
        /// </summary>
        public static void AddTrigger<T>(this FormatCache formatCache, T updateable) where T : IUpdateable
        {
            var trigger = PoolableLocalizationUpdateableTrigger<T>.Get(updateable);
            formatCache.AddTrigger((IVariableValueChanged)trigger);
        }

        public static void AddTrigger(this FormatCache formatCache, IVariableValueChanged trigger)
        {
            // Adds without a duplicate check, unlike the direct registration in
            // TryGetSourceValueRecursively.
            formatCache.VariableTriggers.Add(trigger);
        }

        public static bool Match(this LocalizeVariableDescription variable, ISelectorInfo selector)
        {
            return variable.Match(selector.SelectorText);
        }

        /// <summary>
        /// Case-insensitive, culture-invariant comparison with the variable's SmartKey. A null
        /// selector or null variable gives false.
        /// </summary>
        public static bool Match(this LocalizeVariableDescription variable, string selector)
        {
            var key = variable.Safe()?.SmartKey;
            return selector?.Equals(key, StringComparison.InvariantCultureIgnoreCase) ?? false;
        }

        public static ISelectorInfo SkipNextSelector(this ISelectorInfo selector)
        {
            return SkipSelector.SkipNextSelector(selector);
        }

        /// <summary>
        /// Tries the current value's wrapped item first, then the first matching argument in the
        /// original format args.
        /// </summary>
        public static bool TryGetWrappedValue<T>(this ISelectorInfo selector, out T value)
        {
            return selector.CurrentValue.TryGetWrappedItemOfType(out value)
                || selector.FormatDetails.OriginalArgs.TryGetFirstOfType(ref value);
        }

        /// <summary>
        /// A wrapper as the current value gets its last item replaced. If Result is already a
        /// wrapper, its replacement wins. Always returns true.
        /// </summary>
        public static bool SetWrappedResult<T>(this ISelectorInfo selector, T result)
        {
            object toBeSet = result;
            if (selector.CurrentValue is IWrapper currentWrapper)
                toBeSet = currentWrapper.SetLastItem(result);

            if (selector.Result is IWrapper asWrapper)
                toBeSet = asWrapper.SetLastItem(result);

            selector.Result = toBeSet;
            return true;
        }

        /// <summary>
        /// True when the zero-based index has reached the last selector (Count - 1) or passed it.
        /// </summary>
        public static bool IsLastSelector(this ISelectorInfo selector)
        {
            // Example: with 3 selectors, index 2 gives true (2 >= 2) and index 1 gives false. With
            // no selectors the count is 0, so any index of -1 or more gives true.
            int current = selector.SelectorIndex;
            int count = selector.SelectorCount();
            return current >= count - 1;
        }

        public static int SelectorCount(this ISelectorInfo selector)
        {
            // Counts with LINQ. A null placeholder or null selector list gives 0.
            return selector.Placeholder?.Selectors?.Count() ?? default;
        }

        public static Selector GetNextSelector(this ISelectorInfo selector)
        {
            // On the last selector the next index is past the end; SafeGetWithDefault handles that
            // index.
            return selector.GetSelector(selector.SelectorIndex + 1);
        }

        public static Selector GetSelector(this ISelectorInfo selector, int index)
        {
            return selector.Placeholder?.Selectors?.SafeGetWithDefault(index);
        }

        #endregion
    }
}
