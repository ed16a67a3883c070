using System;
using System.Collections.Generic;
using System.Reflection;
using NodeCanvas;
using UnityEngine;
using ZenneRex.EasyJson;

namespace valriren
{
    /// <summary>
    /// A unit search of the behaviour-tree tasks: it takes the units of a collection (all units,
    /// the units in the agent's sight, or the units within a range of the agent) and runs them
    /// through its filters in order. Save and Load keep the filters as JSON, because the filter
    /// list holds subclasses.
    /// </summary>
    [Serializable]
    public class UnitSearch
    {
        public UnitsCollection collection = UnitsCollection.UnitsInAgentSight;

        /// <summary>
        /// Range around the agent for CustomArea.
        /// </summary>
        public float customAreaRange = 500f;

        [NonSerialized]
        public List<UnitFilter> filters = new List<UnitFilter>();

        [SerializeField]
        private List<UnitFilterType> m_savedFilterTypes = new List<UnitFilterType>();
        [SerializeField]
        private List<string> m_savedFilters = new List<string>();

        [NonSerialized]
        private Component m_agent;
        [NonSerialized]
        private BaseUnit m_agentUnit;

        /// <summary>
        /// The blackboard of the running search, for filters that read variables.
        /// </summary>
        [NonSerialized]
        public Blackboard blackboard;

        public UnitSearch(Component agent)
        {
            this.agent = agent;
        }

        /// <summary>
        /// The object the search runs for; setting it looks up its unit again.
        /// </summary>
        public Component agent
        {
            get { return m_agent; }
            set
            {
                m_agent = value;
                m_agentUnit = value == null ? null : UnitManager.GetUnit(value.gameObject);
            }
        }

        public BaseUnit agentUnit
        {
            get { return m_agentUnit; }
        }

        public string info
        {
            get
            {
                string s = collection.ToString();
                for (int i = 0; i < filters.Count; i++)
                {
                    if (filters[i] != null)
                    {
                        s += "\n" + (filters[i].invert ? "!" : "") + filters[i].Info();
                    }
                }
                return s;
            }
        }

        /// <summary>
        /// Fills result with the units of the collection that pass every filter, in filter order.
        /// </summary>
        public void Search(ref List<BaseUnit> result, Blackboard bb = null)
        {
            if (result == null)
            {
                result = new List<BaseUnit>();
            }
            result.Clear();
            blackboard = bb;
            CollectUnits(result);
            for (int i = 0; i < filters.Count; i++)
            {
                if (filters[i] == null)
                {
                    continue;
                }
                filters[i].ApplyFilter(ref result, this);
                // Filters mark rejected units with null; the next filter sees only the kept ones.
                result.RemoveAll(u => u == null);
            }
        }

        private void CollectUnits(List<BaseUnit> units)
        {
            switch (collection)
            {
                case UnitsCollection.All:
                    if (UnitManager.allUnits != null)
                    {
                        units.AddRange(UnitManager.allUnits);
                    }
                    break;
                case UnitsCollection.UnitsInAgentSight:
                    if (agentUnit != null)
                    {
                        units.AddRange(agentUnit.unitsInSight);
                    }
                    break;
                case UnitsCollection.CustomArea:
                    if (agent != null && UnitManager.allUnits != null)
                    {
                        Vector3 center = agent.transform.position;
                        List<BaseUnit> all = UnitManager.allUnits;
                        for (int i = 0; i < all.Count; i++)
                        {
                            if (all[i] != null && Util2D.Distance2DLogic(all[i].transform.position, center, false) <= customAreaRange)
                            {
                                units.Add(all[i]);
                            }
                        }
                    }
                    break;
            }
            units.RemoveAll(u => u == null || !u.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Writes the filters to their saved JSON form.
        /// </summary>
        public void Save()
        {
            m_savedFilterTypes.Clear();
            m_savedFilters.Clear();
            for (int i = 0; i < filters.Count; i++)
            {
                if (filters[i] == null)
                {
                    continue;
                }
                m_savedFilterTypes.Add(filters[i].GetFilterType());
                m_savedFilters.Add(EasyJson.ToJson(filters[i]));
            }
        }

        /// <summary>
        /// Rebuilds the filters from their saved JSON form; with nothing saved the filters stay.
        /// </summary>
        public void Load()
        {
            if (m_savedFilterTypes.Count == 0)
            {
                return;
            }
            filters.Clear();
            MethodInfo toObject = typeof(EasyJson).GetMethod("ToObject", new Type[] { typeof(string) });
            for (int i = 0; i < m_savedFilterTypes.Count && i < m_savedFilters.Count; i++)
            {
                UnitFilter kind = UnitFilter.Create(m_savedFilterTypes[i]);
                if (kind == null)
                {
                    continue;
                }
                filters.Add((UnitFilter)toObject.MakeGenericMethod(kind.GetType()).Invoke(null, new object[] { m_savedFilters[i] }));
            }
        }
    }
}
