/*
 * Points one prolog editor row at its wave and at a slot index in that wave's Prologs.
 */
using System;

public class PVPPrologItemData
{
    public PVPWaveItemData Wave;
    public int Index;
}
