/*
 * Helpers that keep at most one item registered with a registrar, remembered in a ref slot owned
 * by the caller. Registering a new item first unregisters the previous one, and repeating the same
 * item does nothing. Unregistering uses whatever the slot holds, not the item passed in. The
 * overloads with two type parameters also remember which registrar is in use. Switching registrars
 * unregisters the old item from the old registrar before registering with the new one.
 */
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public static class RegistrerExtensions
    {
        public static bool SafeRegister<T>(this IRegistrer<T> registrer, T item, bool toggle, ref T registered)
        {
            if (registrer == null)
            {
                return false;
            }

            // Unregistering leaves the slot holding the old item, so registering that same item
            // later returns false without calling Register.
            if (!toggle)
            {
                if (registered == null)
                {
                    return false;
                }
                
                registrer.Register(registered, false);
                return true;
            }

            // Example: the slot holds A; registering A again returns false, while registering B
            // unregisters A, stores B and registers B.
            if (registered.SafeEquals(item))
            {
                return false;
            }

            if (registered != null)
            {
                registrer.Register(registered, false);
            }
            registered = item;
            registrer.Register(item, true);
            return true;
        }
        /// <summary>
        /// The item parameter doubles as the remembered-item slot, so only the registrar slot
        /// persists for the caller.
        /// </summary>
        public static bool SafeRegister<TRegistrer, T>(this TRegistrer registrer, T item, bool toggle, ref TRegistrer registeredRegister)
            where TRegistrer : IRegistrer<T>
        {
            return SafeRegister(registrer, item, toggle, ref registeredRegister, ref item);
        }
        
        public static bool SafeRegister<TRegistrer, T>(this TRegistrer registrer, T item, bool toggle, ref TRegistrer registeredRegister, ref T regItem)
            where TRegistrer : IRegistrer<T>
        {
            // Same registrar as before: the registrar slot is kept on register or cleared on
            // unregister, and item tracking goes to the single-registrar overload.
            if (registrer.SafeEquals(registeredRegister))
            {
                registeredRegister = toggle ? registrer : default;
                return registrer.SafeRegister(item, toggle, ref regItem);
            }

            // A different registrar: the old one unregisters its item and both slots are cleared,
            // even when toggle is false.
            registeredRegister?.Register(regItem, false);
            registeredRegister = default;
            regItem = default;
            
            if (!toggle)
            {
                return true;
            }

            if (registrer == null)
            {
                return false;
            }

            registeredRegister = registrer;
            regItem = item;
            registrer.Register(item, true);
            return true;
        }
        
    }
}
