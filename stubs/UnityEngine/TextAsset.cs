// Stand-in for the Unity engine's TextAsset: a text or binary file loaded by Resources.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }

        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return new System.IO.StreamReader(new System.IO.MemoryStream(m_Bytes), true).ReadToEnd(); } }
        public override string ToString() { return text; }
    }
}
