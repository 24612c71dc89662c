/*
 * Unity component that holds a numeric id, which stays zero until SetId assigns it.
 */
using UnityEngine;

namespace Network
{
    public class NetIdentifier : MonoBehaviour
    {
        private uint id;

        public uint Id
        {
            get { return this.id; }
        }

        public void SetId(uint id)
        {
            this.id = id;
        }
    }
}
