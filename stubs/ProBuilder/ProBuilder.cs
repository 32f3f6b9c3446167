// Stand-in for ProBuilder 2 (ProBuilder2.Common): PlaneGenerator builds a real grid of quads; face colours and materials are held.
using UnityEngine;

namespace ProBuilder2.Common
{
    public enum Axis { Up }

    public class pb_Face
    {
        public int[] distinctIndices;
        public Color Color;
        public Material Material;
    }

    public class pb_Object : MonoBehaviour
    {
        public pb_Face[] faces;
        public Vector3[] vertices;

        public void SetFaceColor(pb_Face face, Color color)
        {
            face.Color = color;
        }

        public void SetFaceMaterial(pb_Face[] faces, Material material)
        {
            foreach (var face in faces)
            {
                face.Material = material;
            }
        }

        // Building and uploading the render mesh: nothing is rendered here.
        public void ToMesh() { }

        public void Refresh() { }

        public void RefreshColors() { }
    }

    public static class pb_Constant
    {
        public static Material DefaultMaterial { get; } = new Material { name = "Default" };
    }

    public static class pb_ShapeGenerator
    {
        // (widthCuts + 1) x (heightCuts + 1) quads centred on the origin in the x/z plane (the one caller uses Axis.Up).
        public static pb_Object PlaneGenerator(float width, float height, int widthCuts, int heightCuts, Axis axis, bool smooth)
        {
            int nx = widthCuts + 1, nz = heightCuts + 1;
            var vertices = new Vector3[(nx + 1) * (nz + 1)];
            for (int z = 0; z <= nz; z++)
            {
                for (int x = 0; x <= nx; x++)
                {
                    vertices[z * (nx + 1) + x] = new Vector3(width * ((float)x / nx - 0.5f), 0f, height * ((float)z / nz - 0.5f));
                }
            }
            var faces = new pb_Face[nx * nz];
            for (int z = 0; z < nz; z++)
            {
                for (int x = 0; x < nx; x++)
                {
                    int i = z * (nx + 1) + x;
                    faces[z * nx + x] = new pb_Face { distinctIndices = new[] { i, i + 1, i + nx + 1, i + nx + 2 } };
                }
            }
            var pb = new GameObject("Plane").AddComponent<pb_Object>();
            pb.vertices = vertices;
            pb.faces = faces;
            return pb;
        }
    }
}
