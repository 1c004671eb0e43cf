/*
 * Pairs a faith slot index with its Faith record, which FaithPage leaves null for empty slots.
 */
using System;
using Veltetor.CSAGA.Data;

public class FaithItemData
{
    public int Index;
    public Faith Origin;
}
