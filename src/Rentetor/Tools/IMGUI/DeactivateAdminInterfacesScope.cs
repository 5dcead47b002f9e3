/*
 * Pooled scope that temporarily closes every enabled admin interface and later restores the state
 * each one had. Prepare saves each interface's Active value in a pooled dictionary and sets it to
 * false. ResetElement writes the saved values back and frees the dictionary. Dispose returns the
 * object to StaticPooler.
 */
using System.Collections.Generic;

namespace Rentetor.Tools.IMGUI
{
    public class DeactivateAdminInterfacesScope : IPoolable, System.IDisposable
    {
        PoolableDictionary<BaseAdminInterface, bool> InterfacesActiveStatus { get; set; }

        public static DeactivateAdminInterfacesScope Pool()
        {
            return StaticPooler<DeactivateAdminInterfacesScope>.Get();
        }
        
        public void Prepare()
        {
            InterfacesActiveStatus = PoolableDictionary<BaseAdminInterface, bool>.Pool(out var interfacesActiveStatus);

            foreach (var activeInterface in BaseAdminInterface.AllActiveAdminInterface)
            {
                interfacesActiveStatus[activeInterface] = activeInterface.Active;
                activeInterface.Active = false;
            }
        }
        
        /// <summary>
        /// Needs Prepare to have run first, because it reads the dictionary Prepare creates and
        /// then sets that field back to null.
        /// </summary>
        public void ResetElement()
        {
            foreach (var status in this.InterfacesActiveStatus.Dictionary)
            {
                status.Key.Active = status.Value;
            }
            InterfacesActiveStatus.Free();
            InterfacesActiveStatus = null;
        }

        public void Dispose()
        {
            StaticPooler.Free(this);
        }
    }
}
