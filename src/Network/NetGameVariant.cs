/*
 * Serializable description of a game variant: an id, a player count that defaults to two and a map
 * size label. Read-only properties expose these values.
 */
using UnityEngine;
using System;

namespace Network
{
    [Serializable]
    public class NetGameVariant
    {
        [SerializeField]
        private uint id;
        [SerializeField]
        private uint playersCount = 2;
        [SerializeField]
        private string mapSize = "Small";

        public NetGameVariant()
        {
            
        }

        public uint Id => this.id;
        public uint Players => this.playersCount;
        public string MapSize => this.mapSize;
    }
}
