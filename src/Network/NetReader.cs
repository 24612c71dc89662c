/*
 * Reads typed values from a '|'-delimited string one field at a time. Every Read call splits the
 * whole string it is given and takes the field at an internal cursor, then moves the cursor
 * forward. So callers must pass the same string each time and read in the order the fields were
 * written. A field that is missing or does not parse gives zero or an empty default. The Unity
 * readers use several fields in a row.
 */
using System;
using UnityEngine;

namespace Network
{
    public class NetReader
    {
        /// <summary>
        /// Index of the next field to read. Each Read method moves it forward by the number of
        /// fields it uses.
        /// </summary>
        protected int splitNum = 0;

        /// <param name="readMessId">True if messege id is readed otherwise False.</param>
        public NetReader(bool readMessId = false, int startSplitNum = 0)
        {
            // Without readMessId, field 0 is skipped and the first read takes field 1. With
            // readMessId, the cursor starts at startSplitNum. Example: new NetReader() on
            // "7|12|abc" returns 12 from ReadInt, then "abc" from ReadString.
            this.splitNum = (readMessId) ? startSplitNum : 1;
        }

        /// <summary>
        /// Empty fields are kept, so an empty field such as "a||b" leaves every later field at its
        /// index.
        /// </summary>
        private static string[] SplitFields(string data)
        {
            return data.Split(new char[] { '|' }, StringSplitOptions.None);
        }

        #region Types reading

        public byte ReadByte(string data)
        {
            byte res = 0;
            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                // A missing or unparsable field leaves res at 0, because TryParse also gives 0 on
                // failure. The cursor still moves forward below, so later fields stay at their
                // indexes.
                byte.TryParse(fields[splitNum], out res);
            }
            this.splitNum++;
            return res;
        }

        public byte[] ReadBytes(string data)
        {
            // Empty input and a missing field both return null without moving the cursor, unlike
            // the other readers.
            if (data == null || data.Length == 0)
            {
                return null;
            }
            var arrData = string.Empty;
            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                arrData = fields[splitNum];
            }
            else
            {
                return null;
            }
            // Each char is copied as its two raw UTF-16 bytes in the machine's byte order, so "ab"
            // gives four bytes. The field text is not parsed as numbers.
            var bytes = new byte[arrData.Length * sizeof(char)];
            Buffer.BlockCopy(arrData.ToCharArray(), 0, bytes, 0, bytes.Length);
            this.splitNum++;
            return bytes;
        }

        public int ReadInt(string data)
        {
            int res = 0;
            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                int.TryParse(fields[splitNum], out res);
            }
            this.splitNum++;
            return res;
        }

        public short ReadShort(string data)
        {
            short res = 0;
            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                short.TryParse(fields[splitNum], out res);
            }
            this.splitNum++;
            return res;
        }

        public uint ReadUInt(string data)
        {
            uint res = 0;
            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                uint.TryParse(fields[splitNum], out res);
            }
            this.splitNum++;
            return res;
        }

        public float ReadFloat(string data)
        {
            float res = 0;
            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out res);
            }
            this.splitNum++;
            return res;
        }

        public double ReadDouble(string data)
        {
            double res = 0;
            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                double.TryParse(fields[splitNum], out res);
            }
            this.splitNum++;
            return res;
        }

        public string ReadString(string data)
        {
            string res = string.Empty;
            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                // The field text is returned as it is, with no unescaping. A string that contained
                // '|' would have been split across several fields.
                res = fields[splitNum];
            }
            this.splitNum++;
            return res;
        }
        #endregion

        #region UnityTypes reading

        public Color ReadColor(string data)
        {
            // Reads four fields in a row as r, g, b, a, and moves the cursor once per component
            // even when a field is absent. A missing alpha therefore gives 0, which is a fully
            // transparent colour.
            float r = 0, g = 0, b = 0, a = 0;

            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out r);
            }
            this.splitNum++;
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out g);
            }
            this.splitNum++;
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out b);
            }
            this.splitNum++;
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out a);
            }
            this.splitNum++;
            return new Color(r, g, b, a);
        }

        public Color32 ReadColor32(string data)
        {
            // Same four-field layout as ReadColor, but each component is a byte from 0 to 255. A
            // value such as 300 fails byte.TryParse and becomes 0.
            byte r = 0, g = 0, b = 0, a = 0;

            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                byte.TryParse(fields[splitNum], out r);
            }
            this.splitNum++;
            if (fields.Length > splitNum)
            {
                byte.TryParse(fields[splitNum], out g);
            }
            this.splitNum++;
            if (fields.Length > splitNum)
            {
                byte.TryParse(fields[splitNum], out b);
            }
            this.splitNum++;
            if (fields.Length > splitNum)
            {
                byte.TryParse(fields[splitNum], out a);
            }
            this.splitNum++;
            return new Color32(r, g, b, a);
        }

        public Vector3 ReadVector3(string data)
        {
            // Uses three fields: x, y, z. For "1|2.5|3|4" with the cursor at 1, it returns (2.5,
            // 3, 4) and leaves the cursor at 4.
            float x = 0, y = 0, z = 0;
            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out x);
            }
            this.splitNum++;
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out y);
            }
            this.splitNum++;
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out z);
            }
            this.splitNum++;
            return new Vector3(x, y, z);
        }

        public Vector2 ReadVector2(string data)
        {
            // Uses two fields, x and y, laid out like the first two fields of ReadVector3.
            float x = 0, y = 0;

            var fields = SplitFields(data);
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out x);
            }
            this.splitNum++;
            if (fields.Length > splitNum)
            {
                float.TryParse(fields[splitNum], out y);
            }
            this.splitNum++;
            return new Vector2(x, y);
        }
        #endregion
    }
}
