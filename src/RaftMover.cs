/*
 * Draws a pathfinding route as a line and moves the raft along it over the travel time held by the
 * shared travel module. CalculateAndShowRoute asks the Seeker for a path between the graph nodes
 * nearest two points, and the callback stores that path and copies its points into the
 * LineRenderer. StartMoving runs MoveRaft as a coroutine. MoveRaft waits until a path exists, can
 * jump ahead by the share of time already spent, then walks each segment and ends travel through
 * OnPathEnd. When the app resumes from pause, UpdatePos either ends travel at once or restarts the
 * coroutine from the remaining time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DG.Tweening;
using Pathfinding;
using UnityEngine;

public class RaftMover : MonoBehaviour
{
    private RaftTravelModule _travelModule => UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();
    /// <summary>
    /// Set in Awake, so the last RaftMover to wake is the one reached through this field.
    /// </summary>
    public static RaftMover instance;
    
    [SerializeField] private LineRenderer _renderer;
    [SerializeField] private Seeker  _seeker;

    private Material _routeMaterial;
    /// <summary>
    /// Set only by the Seeker callback and cleared when a new route is requested; MoveRaft waits
    /// while it is null or has no points.
    /// </summary>
    private Path _path;
    private bool _isMoving = false;
    private float _overralDistance;

    /// <summary>
    /// Holds the running movement coroutine so StartMoving can stop it before starting a
    /// replacement.
    /// </summary>
    private IEnumerator _moveRaft;

    private void Awake()
    {
        instance = this;
    }

    public void SetRaftNearIsland(Vector3 startPos)
    {
        transform.position = startPos;
    }

    public void CalculateAndShowRoute(Vector3 positionStart, Vector3 positionEnd)
    {
        // Clearing the path first makes a MoveRaft that is already waiting hold off until the new
        // route arrives, instead of following the old one.
        _path = null;
        Vector3 startPos = AstarData.active.GetNearest(positionStart).position;
        Vector3 endPos = AstarData.active.GetNearest(positionEnd).position;
        // The Seeker finishes the path later and hands it to CalcAndShowRoute.
        _seeker.StartPath(startPos, endPos, CalcAndShowRoute);
    }

    private void CalcAndShowRoute(Path path)
    {
        _path = path;
        _renderer.positionCount = _path.vectorPath.Count;
        _renderer.SetPositions(_path.vectorPath.ToArray());

        // Each copied point is lifted one unit up, so the line draws above the path; the stored
        // path points stay unchanged.
        for (int index = 0; index < _renderer.positionCount; index++)
        {
            _renderer.SetPosition(index, _renderer.GetPosition(index) + Vector3.up);
        }
    }

    public void ClearRoute()
    {
        _renderer.positionCount = 0;
    }

    private void OnApplicationPause(bool isPause)
    {
        if (isPause) return;
        if (TravelManager.instance == null) return;
        // Acts only on resume, not on pause, and only when a TravelManager exists; the position
        // update runs 0.2 seconds later.
        Invoke("UpdatePos", 0.2f);
    }

    private void UpdatePos()
    {
        var timeLeft = _travelModule.GetTimeLeft();
        Debug.Log($"########### TRAVEL TIME LEFT {_travelModule.GetTimeLeft()}");
        // Zero or negative time left means the trip finished while paused, so travel is ended
        // instead of resumed.
        if (timeLeft <= 0)
        {
            StopAllCoroutines();
            OnPathEnd();
            return;
        }

        StartMoving(timeLeft, true);
    }

    public void StartMoving(long timeLeft = 0, bool resume = false)
    {
        if(_moveRaft == null) _moveRaft = MoveRaft(timeLeft, resume);
        else
        {
            StopCoroutine(_moveRaft);
            _moveRaft = MoveRaft(timeLeft, resume);
        }
        StartCoroutine(_moveRaft);
    }
    
    public IEnumerator MoveRaft(long timeLeft, bool resumeTravel)
    {
        while (_path == null || _path.vectorPath.Count == 0) yield return null;

        var startPoint = 0;
        // The route Distance serves as the total travel time here, so the share of time elapsed
        // becomes a share of path length.
        int travelTime = _travelModule.TravelRoute().Distance;
        
        _routeMaterial = _renderer.materials[0];

        if (resumeTravel)
        {
            // Progress is converted to a distance along the path, e.g. travel time 100, 40 left,
            // gives ratio 0.6 of the total length.
            var timeTravelled = travelTime - timeLeft;
            var travelledShare = (float)timeTravelled / travelTime;
            var distanceTravelled = OverralDistance() * travelledShare;
            
            // Whole segments shorter than the remaining distance are skipped and subtracted. For
            // example, with segments 3, 4, 5 and 5 travelled, the first is skipped (2 left), and
            // the second stops the loop since 4 is not under 2.
            for (var i = 0; i < _path.vectorPath.Count - 1; i++)
            {
                if (Vector3.Distance(_path.vectorPath[i], _path.vectorPath[i + 1]) < distanceTravelled)
                {
                    distanceTravelled -= Vector3.Distance(_path.vectorPath[i], _path.vectorPath[i + 1]);
                    startPoint++;
                }
                else break;
            }
            
            // If every segment was skipped, the raft keeps its position; otherwise it is placed on
            // the start point, turned toward the next one and pushed forward by the leftover
            // distance.
            if (startPoint < _path.vectorPath.Count - 1)
            {
                transform.position = _path.vectorPath[startPoint];
                transform.LookAt(_path.vectorPath[startPoint + 1]);
                transform.position += transform.forward * distanceTravelled;
            }
        }
        
        for (var i = startPoint; i < _path.vectorPath.Count - 1; i++)
        { 
            // A point counts as reached once the raft is within 0.01 units of it.
            while (Vector3.Distance(transform.position, _path.vectorPath[i + 1]) > 0.01f)
            {
                var oldRotation = transform.rotation;
                transform.LookAt(_path.vectorPath[i + 1]);
                // Facing the target, then lerping from the old rotation by ten times the frame
                // time, smooths the turn.
                transform.rotation = Quaternion.Lerp(oldRotation, transform.rotation, Time.deltaTime * 10);
                // Speed is the total path length over the module's total time, so the whole path
                // takes that time; the length is summed again every frame.
                transform.position = Vector3.MoveTowards(transform.position, _path.vectorPath[i + 1], (OverralDistance() / _travelModule.GetTotalTime())  * Time.deltaTime);
                // Scrolls the route texture left a little each frame and wraps the offset back to
                // zero once it reaches -1.
                _routeMaterial.mainTextureOffset += new Vector2(-0.0005f, 0);
                if (_routeMaterial.mainTextureOffset.x <= -1) _routeMaterial.mainTextureOffset = new Vector2(0.0f, 0.0f);

                yield return new WaitForEndOfFrame();
            }
        }
        
        // OnPathEnd runs before StopAllCoroutines, which also stops any other coroutine on this
        // component.
        OnPathEnd();
        StopAllCoroutines();

        yield return null;
    }

    public void OnPathEnd()
    {
        _travelModule.EndTravel();
        _renderer.positionCount = 0;
    }

    /// <summary>
    /// Sums the segment lengths of the current path into the field; a path with fewer than two
    /// points gives 0.
    /// </summary>
    private float OverralDistance()
    {
        _overralDistance = 0;
        
        for (int i = 0; i < _path.vectorPath.Count - 1; i++)
        {
            _overralDistance += Vector3.Distance(_path.vectorPath[i], _path.vectorPath[i + 1]);
        }
        
        return _overralDistance;
    }
}
