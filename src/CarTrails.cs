using System.Collections.Generic;
using UnityEngine;

public class CarTrails : MonoBehaviour
{
    /// <summary>
    /// Trail Type, this should be moved to the ground object or somewhere else in the future
    /// </summary>
    [System.Serializable]
    public enum TrailType
    {
        Asphalt,
        Grass,
        Sand,
        Boost,
        Snow
    }

    /// <summary>
    /// pair containing type of trail and color of that trail
    /// </summary>
    [System.Serializable]
    public struct TrailTypeColors
    {
        public TrailType Type;
        public Gradient TrailColor;
    }

    /// <summary>
    /// list of trail type and their colors
    /// </summary>
    public List<TrailTypeColors> Coloring;

    /// <summary>
    /// prefab template for creating tire trail
    /// </summary>
    public GameObject TrailPrefab;

    /// <summary>
    /// Reference to trail renderer
    /// </summary>
    private TrailRenderer _trailObject;

    /// <summary>
    /// current trail type (noot really sure if needed)
    /// </summary>
    private TrailType _currentTrailType;

    /// <summary>
    /// collection of trail objects
    /// </summary>
    private List<TrailRenderer> _pool;
    /// <summary>
    /// current index of trail object in pool
    /// </summary>
    private int _poolCounter = 0;
    /// <summary>
    /// size of pool
    /// </summary>
    private const int Poolsize = 10;

    private Transform _sceneRoot;
    /// <summary>
    /// Builds a fixed ring of ten trail renderers, disabled until used, so trails are never created
    /// at runtime.
    /// </summary>
    void Start()
    {
        // Requires a SceneRoot in the scene; released trails are parented to it so they stay where
        // they were drawn.
        _sceneRoot = FindObjectOfType<SceneRoot>().transform;
        _pool = new List<TrailRenderer>(Poolsize);

        for (int i = 0; i < Poolsize; i++)
        {
            var poolObject = Instantiate(TrailPrefab, TrailPrefab.transform.position, TrailPrefab.transform.rotation, TrailPrefab.transform.parent);
            var tailRenderer = poolObject.GetComponent<TrailRenderer>();
            tailRenderer.enabled = false;
            _pool.Add(tailRenderer);
        }

        //this template is just used as an example of how the trail should look like so disable it in game
        TrailPrefab.SetActive(false);
    }
    /// <summary>
    /// Switching surface or disabling detaches the current trail so it stays in the world, and a
    /// new pool entry is used from then on.
    /// </summary>
    public void ShowTrails(bool enable, TrailType trailType = TrailType.Asphalt)
    {
        if (_trailObject != null)
        {
            if (_currentTrailType != trailType || !enable)
            {
                _currentTrailType = trailType;
                //deparent from car
                _trailObject.transform.parent = _sceneRoot;

                _trailObject = null;
            }
        }

        if (_trailObject == null)
        {
            if (enable)
            {
                // Reuses pool entries in round-robin order, so the oldest of the ten trails gets
                // overwritten.
                _trailObject = _pool[_poolCounter];
                _currentTrailType = trailType;

                //parent to car so it will follow it
                _trailObject.transform.parent = this.transform.parent;
                _trailObject.transform.localPosition = TrailPrefab.transform.localPosition;
                _trailObject.transform.localRotation = TrailPrefab.transform.localRotation;
                _trailObject.enabled = true;

                //loop through indexes of pool
                _poolCounter++;
                if (_poolCounter >= Poolsize)
                {
                    _poolCounter = 0;
                }

                //clear the next pool object
                _pool[_poolCounter].Clear();



                //set color of trail based on type of trail underneath
                _trailObject.colorGradient = GetTrailColor(trailType);
            }

        }
    }

    /// <summary>
    /// Get color based on type of trail
    /// </summary>
    /// <param name="type">trail type</param>
    /// <returns></returns>
    private Gradient GetTrailColor(TrailType type)
    {
        for (int i = 0; i < Coloring.Count; i++)
        {
            TrailTypeColors element = Coloring[i];
            if (element.Type == type)
            {
                return Coloring[i].TrailColor;
            }
        }

        return Coloring[0].TrailColor;
    }
}
