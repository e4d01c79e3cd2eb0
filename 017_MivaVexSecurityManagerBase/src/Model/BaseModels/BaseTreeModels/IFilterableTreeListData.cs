/*
 * Exposes a string-keyed map of FlatTreeListData entries and the initial key into that map.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;

namespace MivaVex.SecurityManager.Base.Model.BaseModels.BaseTreeModels
{
    public interface IFilterableTreeListData
    {
        Dictionary<string, FlatTreeListData> MappedTree { get; }

        string InitialKey { get; }
    }
}
