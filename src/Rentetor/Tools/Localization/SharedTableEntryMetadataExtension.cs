/*
 * Exposes the IsRegistered, Register and Unregister instance methods of SharedTableEntryMetadata
 * as null-tolerant extension methods, finding them by reflection under any visibility. The static
 * constructor binds each method it finds once into an open-instance delegate. When a method is
 * absent, its delegate stays null and the matching extension does nothing or returns false. Calls
 * on a null metadata also do nothing or return false.
 */
using System;
using System.Reflection;
using Sirenix.Utilities;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Tables;

namespace Rentetor.Tools.Localization
{
    public static class SharedTableEntryMetadataExtension
    {
        private static readonly Func<SharedTableEntryMetadata, TableEntry, bool> IsRegistered;
        private static readonly Action<SharedTableEntryMetadata, TableEntry> Register;
        private static readonly Action<SharedTableEntryMetadata, TableEntry> Unregister;

        static SharedTableEntryMetadataExtension()
        {
            var method = typeof(SharedTableEntryMetadata).GetMethod("IsRegistered", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // CreateDelegate throws if a found method's signature does not match the delegate
            // type, which would make every later use of this class fail with a type initialization
            // error.
            if (method != null) IsRegistered = (Func<SharedTableEntryMetadata, TableEntry, bool>)Delegate.CreateDelegate(typeof(Func<SharedTableEntryMetadata, TableEntry, bool>), method.DeAliasMethod());
            // Unregister is resolved here, so UnregisterdEx takes effect when the method exists.
            method = typeof(SharedTableEntryMetadata).GetMethod("Unregister", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (method != null) Unregister = (Action<SharedTableEntryMetadata, TableEntry>)Delegate.CreateDelegate(typeof(Action<SharedTableEntryMetadata, TableEntry>), method.DeAliasMethod());
            method = typeof(SharedTableEntryMetadata).GetMethod("Register", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (method != null) Register = (Action<SharedTableEntryMetadata, TableEntry>)Delegate.CreateDelegate(typeof(Action<SharedTableEntryMetadata, TableEntry>), method.DeAliasMethod());
        }
        
        /// <summary>
        /// False when metadata is null or IsRegistered could not be bound; the entry is passed
        /// through unchecked.
        /// </summary>
        public static bool IsRegisteredEx<T>(this T metadata, TableEntry entry) where T : SharedTableEntryMetadata => metadata != null && (IsRegistered?.Invoke(metadata, entry) ?? false);

        public static void RegisterdEx<T>(this T metadata, TableEntry entry) where T : SharedTableEntryMetadata
        {
            if (metadata == null) return;
            Register?.Invoke(metadata, entry);
        }

        public static void UnregisterdEx<T>(this T metadata, TableEntry entry) where T : SharedTableEntryMetadata
        {
            if (metadata == null) return;
            Unregister?.Invoke(metadata, entry);
        }
    }
}
