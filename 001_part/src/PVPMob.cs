/*
 * Battle-ready stats, chosen skill IDs and prolog lines for one PVP wave unit, built by
 * PVPWaveItemData.Convert.
 */
using Veltetor.CSAGA.Data;
using System.Collections.Generic;
using UnityEngine;

public class PVPMob
{
    public int CardID;
    public int HP;
    public int Atk;
    public int Rev;
    public float Charge;
    public List<int> Skills;
    public List<string> Prologs;
}
