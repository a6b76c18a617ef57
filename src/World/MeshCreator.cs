using UnityEngine;

public class MeshCreator
{
    // A size x size grid mesh in local space from 0 to size on x and z, vertex [i, j] at height
    // heights[i, j] with colour colors[i, j], two triangles per cell.
    public MeshInformation GetStandardClassicalGridMesh(int size, float[,] heights, Color[,] colors) {
        int n = heights.GetLength(0);
        float step = (float)size / (n - 1);
        MeshInformation info = new MeshInformation { vertices = new Vector3[n * n], colors = new Color[n * n], triangles = new int[(n - 1) * (n - 1) * 6] };
        int t = 0;
        for (int i = 0; i < n; i++) {
            for (int j = 0; j < n; j++) {
                int v = i * n + j;
                info.vertices[v] = new Vector3(i * step, heights[i, j], j * step);
                info.colors[v] = colors[i, j];
                if (i < n - 1 && j < n - 1) {
                    new[] { v, v + 1, v + n + 1, v, v + n + 1, v + n }.CopyTo(info.triangles, t);
                    t += 6;
                }
            }
        }
        return info;
    }
}

public class MeshInformation
{
    public Vector3[] vertices;
    public int[] triangles;
    public Color[] colors;

    public Mesh CreateMesh() {
        Mesh mesh = new Mesh { vertices = vertices, triangles = triangles, colors = colors };
        mesh.RecalculateNormals();
        return mesh;
    }
}
