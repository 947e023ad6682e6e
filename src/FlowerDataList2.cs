/*
 * Holds a list of plain flower records with identifiers, timing, rarity, seed type and
 * remaining-time fields, and no logic.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public struct FlowerDataList2
{
    /// <summary>
    /// Starts null, and copies of the struct share this same list.
    /// </summary>
    public List<FlowerData> flowerDatas;
    
    public class FlowerData
    {
        public long pod_key;
        public int podid;
        public int mandrakeid;
        public System.DateTime starttime_vector;
        public int endtime_scalar;
        public int endtime_scalar_origin;
        public int rare;
        public int seedtype;
        public int resttime;
    }
}
