/*
 * Demonstrates nearest-face picking on a ProBuilder plane. Start builds and places a subdivided
 * plane and aims the main camera at it. Each Update moves this object along a Perlin-noise path
 * above the plane, restores the previous face to white, and paints blue the face whose vertex
 * centroid lies closest to the object.
 */
using UnityEngine;
using ProBuilder2.Common;

public class HighlightNearestFace : MonoBehaviour
{
    pb_Object target;
    pb_Face nearest;

    public float travel = 50f;
    public float speed = 0.2f;
    void Start()
    {
        // build a grid 50x50
        target = pb_ShapeGenerator.PlaneGenerator(travel,travel,25,25,Axis.Up,false);

        target.SetFaceMaterial(target.faces, pb_Constant.DefaultMaterial);
        // Offsets the plane by half of travel on x and z, matching the range the Perlin path in
        // Update covers.
        target.transform.position = new Vector3(travel * .5f, 0, travel * .5f);
        target.ToMesh();
        target.Refresh();

        Camera c = Camera.main;
        c.transform.position = new Vector3(25f, 40f, 0f);
        c.transform.localRotation = Quaternion.Euler(new Vector3(65f, 0f, 0f));
    }

    void Update()
    {
        float t = Time.time * speed;

        // PerlinNoise returns roughly 0 to 1, so x and z stay near 0..travel while the height is
        // fixed at 2.
        Vector3 p = new Vector3(
            Mathf.PerlinNoise(t,t) * travel,
            2f,
            Mathf.PerlinNoise(t + 1f, t + 1f) * travel);

        transform.position = p;

        if (target == null)
        {
            Debug.LogWarning("Missing the ProBuilder Mesh target!");
            return;
        }

        // get the position of this object in local space to the target
        Vector3 localToPb = target.transform.InverseTransformPoint(transform.position);

        // check distance against that point
        if(nearest != null)
        {
            target.SetFaceColor(nearest, Color.white);
        }

        int cnt = target.faces.Length;
        float dist = float.PositiveInfinity;

        // Seeding with face 0 requires the plane to have at least one face; the scan then replaces
        // it with the closest one.
        nearest = target.faces[0];

        for (int i = 0; i < cnt; i++)
        {
            // Distances are compared in the plane's local space, checking every face on every
            // frame.
            float tdist = Vector3.Distance(localToPb, FaceCenter(target, target.faces[i]));

            if(tdist < dist)
            {
                dist = tdist;
                nearest = target.faces[i];
            }
        }

        target.SetFaceColor(nearest, Color.blue);
        target.RefreshColors();
    }

    Vector3 FaceCenter(pb_Object pb, pb_Face face)
    {
        Vector3[] v = pb.vertices;

        Vector3 c = Vector3.zero;

        // Example: a square face with distinct vertices (0,0,0), (2,0,0), (0,0,2) and (2,0,2)
        // averages to (1,0,1).
        foreach(int i in face.distinctIndices)
        {
            c.x += v[i].x;
            c.y += v[i].y;
            c.z += v[i].z;
        }

        float cnt = face.distinctIndices.Length;

        c.x /= cnt;
        c.y /= cnt;
        c.z /= cnt;

        return c;
    }
}
