/*
 * Keeps chunk metadata in one dictionary that maps an index to a ChunkDataMeta, which holds a
 * chunk ID and a list of parameter names. SetChunkData fills the dictionary, and the getters read
 * it either by index or by chunk ID. When nothing matches, a getter returns false and leaves its
 * ref arguments as they were.
 */
using System.Collections.Generic;

namespace ThridLibray
{
    /// <summary>
    /// Chunk entries keyed by index, with no requirement that the indices be contiguous.
    /// </summary>
    class ChunkData : IChunkData
    {
        /// <summary>
        /// Counts the stored entries, not the highest index plus one, so entries at indices 0 and 5
        /// give 2.
        /// </summary>
        public virtual uint ChunkCount
        {
            get
            {
                return (uint)m_oChunkDataList.Count;
            }
        }

        public virtual bool GetChunkIdByIndex(uint nIndex, ref uint nChunkID)
        {
            if (m_oChunkDataList.ContainsKey(nIndex))
            {
                nChunkID = m_oChunkDataList[nIndex].ChunkID;
                return true;
            }
            return false;
        }

        /// <summary>
        /// oChunkList receives the stored list itself, so any change the caller makes to it also
        /// changes the stored entry.
        /// </summary>
        public virtual bool GetChunkDataByIndex(uint nIndex, ref uint nChunkID, ref List<string> oChunkList)
        {
            if (m_oChunkDataList.ContainsKey(nIndex))
            {
                nChunkID = m_oChunkDataList[nIndex].ChunkID;
                oChunkList = m_oChunkDataList[nIndex].ParamNames;
                return true;
            }
            return false;
        }

        public virtual bool GetChunkDataByChunkID(uint nChunkID, ref List<string> oChunkList)
        {
            bool bRet = false;
            // Walks the stored entries, whatever their indices.
            foreach (ChunkDataMeta oMeta in m_oChunkDataList.Values)
            {
                // When several indices share an ID, this returns whichever entry the dictionary
                // enumerates first.
                if (oMeta.ChunkID == nChunkID)
                {
                    oChunkList = oMeta.ParamNames;
                    bRet = true;
                    break;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Overwrites an existing index or adds a new one; the list is stored by reference, not
        /// copied.
        /// </summary>
        public bool SetChunkData(uint nIndex, uint nChunkID, List<string> paramNames)
        {
            if (m_oChunkDataList.ContainsKey(nIndex))
            {
                m_oChunkDataList[nIndex].ChunkID = nChunkID;
                m_oChunkDataList[nIndex].ParamNames = paramNames;
            }
            else
            {
                ChunkDataMeta oMeta = new ChunkDataMeta();
                oMeta.ChunkID = nChunkID;
                oMeta.ParamNames = paramNames;
                m_oChunkDataList.Add(nIndex, oMeta);
            }
            // Returns true on every path.
            return true;
        }

        Dictionary<uint, ChunkDataMeta> m_oChunkDataList = new Dictionary<uint, ChunkDataMeta>();
    }

    /// <summary>
    /// SetChunkData changes this holder in place when an index is overwritten.
    /// </summary>
    class ChunkDataMeta
    {
        private uint m_nChunkID;
        public uint ChunkID
        {
            get { return this.m_nChunkID; }
            set { this.m_nChunkID = value; }
        }

        public List<string> ParamNames
        {
            get { return this.m_oParamNames; }
            set { this.m_oParamNames = value; }
        }

        /// <summary>
        /// Starts empty, so a new holder has a non-null list until a null is assigned.
        /// </summary>
        List<string> m_oParamNames = new List<string>();
    }
}
