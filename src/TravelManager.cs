using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

/// <summary>
/// The global map's trips: its islands (the AreaIslands below it), the routes between them, the
/// island the raft is at or heading to, and the start, resume and end of a trip through
/// RaftTravelModule and RaftMover.
/// </summary>
public class TravelManager : MonoBehaviour
{
    public static TravelManager instance;

    public List<AreaIsland> AllIslands;

    [SerializeField] private RandomIslandGenerator _randomIslandGenerator;

    public event Action<AreaIsland, Route, Island> onTripCanStart;

    private RaftTravelModule TravelModule => UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();

    private void Awake()
    {
        instance = this;
        AllIslands = GetComponentsInChildren<AreaIsland>(true).ToList();
    }

    private void Start()
    {
        UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<IslandReachedEvent>(IslandReachedHandler);
        RaftMover.instance.SetRaftNearIsland(GetIsland(TravelModule.GetFromTravel()).transform.position);
        if (TravelModule.GetIsTravel())
        {
            ShowRoute(TravelModule.GetToTravel());
            RaftMover.instance.StartMoving(TravelModule.GetTimeLeft(), true);
        }
        else if (TravelModule.GetFromTravel() != TravelModule.GetToTravel())
        {
            // The trip ended while the map was not open.
            RaftMover.instance.OnPathEnd();
        }
        _randomIslandGenerator.SetRandomIslands();
    }

    private void OnDestroy()
    {
        UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<IslandReachedEvent>(IslandReachedHandler);
    }

    private void IslandReachedHandler(IslandReachedEvent eventData)
    {
        RaftMover.instance.SetRaftNearIsland(GetIsland(eventData.IslandName).transform.position);
        _randomIslandGenerator.SetRandomIslands();
    }

    /// <summary>
    /// Shows the route to the island and offers its trip; nothing while a trip is under way or
    /// when no route leads there.
    /// </summary>
    public void ShowStartTripInformationCanvas(string islandKey)
    {
        var route = GetRouteTo(islandKey);
        if (TravelModule.GetIsTravel() || route == null)
        {
            return;
        }
        ShowRoute(islandKey);
        onTripCanStart?.Invoke(GetIsland(islandKey), route, GetIslandConfig(islandKey));
    }

    public void StartNewTrip(string islandKey, bool isFastTravel = false, int energyNeeded = 0)
    {
        if (!TravelModule.StartTravelTo(islandKey))
        {
            return;
        }
        if (isFastTravel)
        {
            TravelModule.SetFastTravel(energyNeeded);
        }
        RaftMover.instance.StartMoving();
    }

    public void ClearRoute()
    {
        RaftMover.instance.ClearRoute();
    }

    public AreaIsland GetCurrentIsland()
    {
        return GetIsland(TravelModule.GetToTravel());
    }

    public Island GetIslandConfig(string islandKey)
    {
        return Definitions.Get<Island>(x => x.Id == islandKey);
    }

    public Island GetCurrentIslandConfig()
    {
        return GetIslandConfig(TravelModule.GetToTravel());
    }

    /// <summary>
    /// The route of the trip under way, or of the last one.
    /// </summary>
    public Route GetRoute()
    {
        return TravelModule.TravelRoute();
    }

    public Route GetRouteTo(string islandKey)
    {
        return TravelModule.TravelRoute(islandKey);
    }

    /// <summary>
    /// Every route between the two islands, stored in either direction.
    /// </summary>
    public IEnumerable<Route> GetAllRoutesFromTo(string from, string to)
    {
        return Definitions.GetAll<Route>().Where(x => x.From == from && x.To == to || x.From == to && x.To == from);
    }

    private AreaIsland GetIsland(string islandKey)
    {
        return AllIslands.Find(x => x.nameKey == islandKey);
    }

    private void ShowRoute(string islandKey)
    {
        RaftMover.instance.CalculateAndShowRoute(GetIsland(TravelModule.GetFromTravel()).transform.position,
            GetIsland(islandKey).transform.position);
    }
}
