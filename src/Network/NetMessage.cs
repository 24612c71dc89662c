/*
 * Message that carries a text payload and a sender id, and turns the payload into ASCII bytes for
 * sending.
 */
using UnityEngine;
using System.Text;

#pragma warning disable 0649

namespace Network
{
    public class NetMessage
    {
        public readonly string senderId = "null";
        public readonly string data = string.Empty;

        public NetMessage(string data, string senderId)
        {
            this.data = data;
            this.senderId = senderId;
        }

        /// <summary>
        /// senderId keeps its field default here.
        /// </summary>
        public NetMessage(string data)
        {
            this.data = data;
        }

        public NetMessage(byte[] bytes)
        {
            var strNews = Encoding.ASCII.GetString(bytes);
        }

        public byte[] GetBytes()
        {
            // ASCII encoding replaces each character outside ASCII with '?', so such text does not
            // survive the conversion.
            return Encoding.ASCII.GetBytes(this.data);
        }
    }
}
