/*
 * Serializable holder that keeps a Unity Mesh together with its vertex, UV and triangle arrays.
 */
using UnityEngine;

[System.Serializable]
public class GeneratorMesh
{
    public Mesh mesh;
    public Vector3[] vertices;
    public Vector2[] uv;
    public int[] triangles;
}
