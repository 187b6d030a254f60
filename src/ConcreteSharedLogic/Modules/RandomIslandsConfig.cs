/*
 * Holds the spawn rules for a group of random islands. Each config row is parsed from enum names
 * into a Condition, and all the rows share one refresh timer.
 */
using System;
using System.Collections.Generic;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.Modules
{
    [Serializable]
    public class IslandCondition
    {
        public string ConditionId;
        public int RefreshTimer;
        public List<Condition> Conditions;
        public string[] IslandPool;

        public IslandCondition()
        {
        }

        public void AddToList(ConcreteSharedLogic.src.Items.ConditionConfig config)
        {
            // The list is created on first use, so a default-constructed instance can be filled
            // row by row.
            if(Conditions == null)
            {
                Conditions = new List<Condition>();
            }

            // Enum.Parse matches member names and throws if a config string names no member of the
            // target enum.
            Condition cond = new Condition
            {
                CompareType = (ConfigUtils.CompareType)Enum.Parse(typeof(ConfigUtils.CompareType), config.CompareType),
                ConditionType = (ActionType)Enum.Parse(typeof(ActionType), config.ConditionType),
                TemporaryTypes = (TemporaryStats)Enum.Parse(typeof(TemporaryStats), config.TemporaryType),
                Counter = config.Counter,
                CompareId = config.ItemId
            };

            // Overwritten by every row, so the group's timer is the one from the last row added.
            RefreshTimer = config.ConditionCooldown;

            Conditions.Add(cond);
        }
    }

    /// <summary>
    /// Plain data read by CheckConditionByType and CheckTemporaryByType in
    /// RandomIslandsGeneratorModule.
    /// </summary>
    public class Condition
    {
        public ActionType ConditionType;
        public ConfigUtils.CompareType CompareType;
        public TemporaryStats TemporaryTypes;
        public int Counter;
        public string CompareId;
    }
}
