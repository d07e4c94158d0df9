/*
 * Serializable pair of integers; the constructor sets SX only, so W stays 0.
 */
using System;
using UnityEngine;


namespace CALLENEX.Data
{
    [Serializable]
    public class TileSequenceItem
    {
        public int SX;
        public int W;

        public TileSequenceItem(int sX)
        {
            SX = sX;
        }
    }
}
