using System.Text;
using UnityEngine;

namespace Network
{
    /// <summary>
    /// Writes one message in the form NetReader reads: "id|field|field", the message id first and
    /// each value in its own field (a vector as its components). Numbers are written as NetReader
    /// parses them, in the current culture.
    /// </summary>
    public class NetWriter
    {
        private readonly StringBuilder _data = new StringBuilder();

        public void StartMessage(short msgId)
        {
            _data.Clear();
            _data.Append(msgId);
        }

        public void Write(string v) { Field(v); }

        public void Write(int v) { Field(v.ToString()); }

        public void Write(uint v) { Field(v.ToString()); }

        public void Write(short v) { Field(v.ToString()); }

        public void Write(float v) { Field(v.ToString()); }

        public void Write(Vector2 v)
        {
            Write(v.x);
            Write(v.y);
        }

        public void Write(Vector3 v)
        {
            Write(v.x);
            Write(v.y);
            Write(v.z);
        }

        public void EndMessage()
        {
            _data.Append('|');
        }

        public string GetData
        {
            get { return _data.ToString(); }
        }

        public byte[] GetBytesData
        {
            get { return Encoding.ASCII.GetBytes(GetData); }
        }

        private void Field(string value)
        {
            _data.Append('|').Append(value);
        }
    }
}
