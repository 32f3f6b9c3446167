/*
 * Merges runs of adjacent tile colliders into single box colliders. GenerateColliders walks a grid
 * of ColTileCount rows and RowTileCount columns, one unit apart, and casts a ray upward from below
 * each cell, filtered by layerMask. Each hit collider not tagged "ARC" is destroyed and extends
 * the current run. A miss, or the end of the row, closes the run through CreateCollider.
 * CreateCollider adds a kinematic Rigidbody if the tile has none, then one BoxCollider spanning
 * the run's recorded bounds, to the run's first tile.
 */
using UnityEngine;

public class ColliderCombiner : MonoBehaviour
{
    public LayerMask layerMask;
    const int TileWidth = 1;

    public int RowTileCount = 40;
    public int ColTileCount = 12;

    Vector3 RayDir = new Vector3(0, 1, 0);

    void Start()
    {
    }

    public void GenerateColliders()
    {
        var startMin = Vector3.zero;
        var maxEnd = Vector3.zero;

        var tileObject = gameObject;
        // The ray starts two units below the root along RayDir, so the upward ray (length 200)
        // reaches tiles level with the root.
        Vector3 horizontal = transform.position - RayDir * 2;

        for (int j = 0; j < ColTileCount; j++)
        {   
            if (j > 0)
            {
                // Each row after the first moves one unit further along z; x is set again for
                // every cell below.
                horizontal.z = horizontal.z + 1;
            }
            bool isStartedChain = false;
            int chainSize = 0;

            for (int i = 0; i < RowTileCount; i++)
            {
                horizontal.x = transform.position.x + i;

                Debug.DrawRay(horizontal, RayDir, Color.red, 10f);
                RaycastHit hit;
                var isSomethingThere = Physics.Raycast(horizontal, RayDir,out hit, 200, layerMask.value);

                // ARC-tagged hits count as empty cells and close any open run.
                if (isSomethingThere && (!hit.collider.tag.Equals("ARC")))
                {
                        if (!isStartedChain)
                        {
                            // The first tile of a run owns the merged collider, and its min corner
                            // starts the span; each later hit only moves maxEnd.
                            tileObject = hit.collider.transform.gameObject;

                            startMin = hit.collider.bounds.min;
                            isStartedChain = true;
                            
                        }
                        chainSize++;
                    maxEnd = hit.collider.bounds.max;
                    
                    // Each tile's own collider is removed, so only the merged box on the run's
                    // first tile remains.
                    hit.collider.enabled = false;
                    DestroyImmediate(hit.collider);
                }
                else
                {
                        if (isStartedChain)
                        {
                            isStartedChain = false;

                            CreateCollider(tileObject, startMin, maxEnd);
                            chainSize = 0;
                        }
                }
            }
            // A run that reaches the last column is closed here, since no miss follows it.
            if (isStartedChain)
            {
                CreateCollider(tileObject, startMin, maxEnd);
            }
        }
    }
    private void CreateCollider(GameObject tileObject, Vector3 min, Vector3 max)
    {
        if (tileObject.GetComponent<Rigidbody>() == null)
        {   
            var rbc = tileObject.AddComponent<Rigidbody>();
            rbc.isKinematic = true;
        }
            
        var boxCollider = tileObject.AddComponent<BoxCollider>();

        Bounds colBounds = new Bounds();
        colBounds.SetMinMax(min, max);
        boxCollider.size = colBounds.size;
        // The center x is half the span minus half a tile. A three-tile run of width 3 gives
        // center x = (3 - 1) * 0.5 = 1, so the box covers local x from -0.5 to 2.5 from the
        // owner's origin. The new collider's default center z is kept.
        boxCollider.center = new Vector3((boxCollider.size.x - TileWidth) * 0.5f, 0, boxCollider.center.z);
    }
}
