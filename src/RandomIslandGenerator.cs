/*
 * Decides when a random island should appear and starts it through the shared
 * RandomIslandsGeneratorModule. SetRandomIslands gathers configs and map islands, registers each
 * random map island with the module, then evaluates condition groups. It returns true when a group
 * matched and SpawnIsland ran. Config conditions are grouped by ConditionID, and a group fires
 * only when every condition passes and the first island in its pool has no spawn wait left. Once
 * SetRandomIslands has fetched the module, Update asks it to recheck all islands about once a
 * second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SimpleUI;
using UnityEngine;

public class RandomIslandGenerator : MonoBehaviour
{
    /// <summary>
    /// Keyed by ConditionID; each value gathers every config entry with that ID and keeps the
    /// island pool of the first one seen.
    /// </summary>
    private Dictionary<string, IslandCondition> _islandConditions;
    private List<ConditionConfig> _configConditions = new List<ConditionConfig>();
    private List<RandomIslandConfig> _allRandomIslands;
    private List<AreaIsland> _islandOnMap;
    private List<AreaIsland> _randomIslands;
    private RandomIslandsGeneratorModule _randomIslandsGeneratorModule;
    /// <summary>
    /// Adds up frame time and is reset to zero each time the recheck runs.
    /// </summary>
    private float _repeatTimer;
    private IslandCondition _tempCondition;

    public bool SetRandomIslands()
    {
        _allRandomIslands = Definitions.GetAll<RandomIslandConfig>();
        _islandOnMap     = TravelManager.instance.AllIslands;
        _randomIslands   = _islandOnMap.FindAll(x => x.IsRandomIsland);
        _randomIslandsGeneratorModule = UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();
        // Update stays idle until this method has stored the module above.
        _randomIslandsGeneratorModule.CheckAllIslands();
        return CheckAllConditions();
    }

    private void Update()
    {
        _repeatTimer += Time.deltaTime;
        if (_repeatTimer > 1f && _randomIslandsGeneratorModule != null)
        {
            _randomIslandsGeneratorModule.CheckAllIslands();
            _repeatTimer = 0;
        }
    }

    private bool CheckAllConditions()
    {
        LoadAllConditions();
        SetAllRandomIslands();

        foreach (var pair in _islandConditions)
        {
            var conditionCounter = 0;
            foreach (var condition in pair.Value.Conditions)
            {
                // A condition passes through either its regular or its temporary check, and the
                // first one that fails ends the group.
                if (_randomIslandsGeneratorModule.CheckConditionByType(condition) ||
                    _randomIslandsGeneratorModule.CheckTemporaryByType(condition)) conditionCounter++;
                else break;
                // This test runs inside the loop, just after the last condition is counted, so a
                // group with no conditions never fires. The first matching group in enumeration
                // order wins, and only its first pool entry's wait is checked.
                if (conditionCounter == pair.Value.Conditions.Count && _randomIslandsGeneratorModule.GetTimeToSpawnLeft(pair.Value.IslandPool[0])<=0)
                {
                    SpawnIsland(pair);
                    return true;
                }
            }
        }
        
        return false;
    }

    private void SpawnIsland(KeyValuePair<string, IslandCondition> islandCond)
    {
        // Guards against configs that were never loaded before a spawn.
        if (_allRandomIslands == null) throw new Exception("ERROR WHILE FINDING ISLAND FROM POOL");
        
        List<Route> islandRoutes = new List<Route>();

        // First throws if no random island config carries the pool's first name.
        var island = _allRandomIslands.First(x => x.IslandName == islandCond.Value.IslandPool[0]);
        islandRoutes.AddRange(TravelManager.instance.GetAllRoutesFromTo(TravelManager.instance.GetCurrentIsland().nameKey, island.IslandName));
        
        foreach (var route in islandRoutes)
        {
            // The island to start is the route end that is not the current island; for example,
            // route A to B seen from current A gives B.
            string islandName = route.From == TravelManager.instance.GetCurrentIsland().nameKey ? route.To : route.From;
            
            // Ends that are already active or still waiting are skipped; only the first eligible
            // route starts an island, and nothing starts if none qualify.
            if(_randomIslandsGeneratorModule.GetIslandActive(islandName)) continue;
            if(_randomIslandsGeneratorModule.GetTimeToSpawnLeft(islandName) > 0) continue;
            
            // Lifetime comes from config when the island can be reached in time, otherwise it is
            // 80 percent of the route distance, rounded; for example, distance 125 gives 100.
            int lifeTime = island.CanReachInTime ? island.LifeTime : Mathf.RoundToInt(route.Distance * 0.8f);
            _randomIslandsGeneratorModule.StartRandomIsland(islandName, lifeTime, islandCond.Value.RefreshTimer);
            SimpleUI.SimpleUI.Instance.GetOrCreate<EventIslandShow>().ShowIsland(islandName);
            break;
        }
    }

    private void SetAllRandomIslands()
    {
        foreach(var island in _randomIslands)
        {
            _randomIslandsGeneratorModule.SetIsland(island.nameKey);
        }
    }

    private void LoadAllConditions()
    {
        _configConditions = Definitions.GetAll<ConditionConfig>();
        // A fresh dictionary on each load keeps groups from earlier loads from piling up.
        _islandConditions = new Dictionary<string, IslandCondition>();

        foreach (var confCon in _configConditions)
        {
            // Entries that share an ID add to the same condition object, which keeps the pool of
            // the first entry.
            if (_islandConditions.ContainsKey(confCon.ConditionID))
                _tempCondition = _islandConditions.FirstOrDefault(x => x.Key == confCon.ConditionID).Value;
            else
            {
                _tempCondition            = new IslandCondition();
                _tempCondition.IslandPool = confCon.IslandPool;
            }

            _tempCondition.AddToList(confCon);
            // Remove then Add replaces the value under the key, where Add alone would throw on a
            // duplicate.
            _islandConditions.Remove(confCon.ConditionID);
            _islandConditions.Add(confCon.ConditionID, _tempCondition);
        }
    }
}
