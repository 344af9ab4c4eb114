// Stand-in for Game Framework's data tables (GameFramework.DataTable) and UGF's DataTable component, headless.
using System;
using System.Collections.Generic;
using GameFramework.DataTable;
using UnityEngine;
using UnityEngine.Headless;

namespace GameFramework.DataTable
{
    public interface IDataRow
    {
        int Id { get; }
        bool ParseDataRow(string dataRowString, object userData);
    }

    public interface IDataTable<T> where T : IDataRow
    {
        int Count { get; }
        T GetDataRow(int id);
        T GetDataRow(Predicate<T> condition);
        T[] GetDataRows(Predicate<T> condition);
        void GetDataRows(Predicate<T> condition, List<T> results);
        T[] GetAllDataRows();
    }

    public abstract class DataTableBase
    {
        // Reads a text table: empty lines and '#' lines are skipped, every other line is one row.
        public void ReadData(string dataTableAssetName, int priority, object userData)
        {
            // The text asset is loaded synchronously through Host and priority is ignored, so all
            // rows exist once ReadData returns. Game Framework instead loads the asset
            // asynchronously through its resource manager. Only text is read here, so the byte[]
            // ParseDataRow overload is never called.
            TextAsset asset = Host.LoadAsset(dataTableAssetName, typeof(TextAsset)) as TextAsset;
            if (asset == null)
            {
                UnityGameFramework.Runtime.Log.Warning("Can not load data table '{0}'.", dataTableAssetName);
                return;
            }
            foreach (string raw in asset.text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith('#')) continue;
                AddRow(line, userData, dataTableAssetName);
            }
        }

        internal abstract void AddRow(string line, object userData, string assetName);
    }

    internal sealed class DataTable<T> : DataTableBase, IDataTable<T> where T : IDataRow, new()
    {
        private readonly List<T> m_Rows = new List<T>();
        private readonly Dictionary<int, T> m_ById = new Dictionary<int, T>();

        public int Count => m_Rows.Count;

        internal override void AddRow(string line, object userData, string assetName)
        {
            T row = new T();
            bool ok;
            try { ok = row.ParseDataRow(line, userData); }
            catch (Exception e) { throw new GameFrameworkException("Can not parse data row '" + line + "' of '" + assetName + "'.", e); }
            if (!ok) { UnityGameFramework.Runtime.Log.Warning("Can not parse data row '{0}' of '{1}'.", line, assetName); return; }
            if (m_ById.ContainsKey(row.Id)) { UnityGameFramework.Runtime.Log.Warning("Duplicate data row id '{0}' in '{1}'.", row.Id, assetName); return; }
            m_ById.Add(row.Id, row);
            m_Rows.Add(row);
        }

        public T GetDataRow(int id) => m_ById.TryGetValue(id, out T row) ? row : default;
        public T GetDataRow(Predicate<T> condition) => m_Rows.Find(Check(condition));
        public T[] GetDataRows(Predicate<T> condition) => m_Rows.FindAll(Check(condition)).ToArray();
        public T[] GetAllDataRows() => m_Rows.ToArray();

        public void GetDataRows(Predicate<T> condition, List<T> results)
        {
            if (results == null) throw new GameFrameworkException("Results is invalid.");
            results.Clear();
            results.AddRange(m_Rows.FindAll(Check(condition)));
        }

        private static Predicate<T> Check(Predicate<T> condition) => condition ?? throw new GameFrameworkException("Condition is invalid.");
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract class DataRowBase : IDataRow
    {
        public abstract int Id { get; }

        public virtual bool ParseDataRow(string dataRowString, object userData)
        {
            Log.Warning("Not implemented ParseDataRow(string) in '{0}'.", GetType().FullName);
            return false;
        }

        public virtual bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            Log.Warning("Not implemented ParseDataRow(byte[]) in '{0}'.", GetType().FullName);
            return false;
        }
    }

    public sealed class DataTableComponent : GameFrameworkComponent
    {
        private readonly Dictionary<(Type, string), DataTableBase> m_Tables = new Dictionary<(Type, string), DataTableBase>();

        public IDataTable<T> GetDataTable<T>() where T : IDataRow, new() =>
            m_Tables.TryGetValue((typeof(T), string.Empty), out DataTableBase t) ? (IDataTable<T>)t : null;

        public DataTableBase CreateDataTable(Type dataRowType, string name)
        {
            if (dataRowType == null || !typeof(IDataRow).IsAssignableFrom(dataRowType) || dataRowType.GetConstructor(Type.EmptyTypes) == null)
                throw new GameFramework.GameFrameworkException("Data row type '" + dataRowType + "' is invalid.");
            name = name ?? string.Empty;
            if (m_Tables.ContainsKey((dataRowType, name)))
                throw new GameFramework.GameFrameworkException("Already exist data table '" + dataRowType.FullName + "." + name + "'.");
            DataTableBase table = (DataTableBase)Activator.CreateInstance(typeof(DataTable<>).MakeGenericType(dataRowType));
            m_Tables.Add((dataRowType, name), table);
            return table;
        }
    }
}
