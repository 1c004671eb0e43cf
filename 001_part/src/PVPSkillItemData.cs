/*
 * Points one skill row at its wave and at an index into that wave's Origin.Skills.
 */
using System;

public class PVPSkillItemData
{
    public PVPWaveItemData Wave;
    public int Index;
}
