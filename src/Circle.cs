///圆形脚本

using UnityEngine;


[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class Circle : MonoBehaviour
{

    MeshFilter meshFilter;
    float radius = 6f;
    float innerRadius = 0.5f;
    float angleDegree = 360f;
    public int Segments = 60;

    /// <summary>
    /// Builds a fresh mesh from the arguments and the current Segments, then shows the object.
    /// </summary>
    public void Init (float Radius, float innerRadius, float angleDegree)
    {
        if (null == meshFilter)
            meshFilter = GetComponent<MeshFilter> ();
        radius = Radius;
        this.innerRadius = innerRadius;
        this.angleDegree = angleDegree;

        meshFilter.mesh = CreateMesh (Radius, innerRadius, angleDegree, Segments);
        gameObject.SetActive (true);

    }


    Mesh CreateMesh (float radius, float innerradius, float angledegree, int segments)
    {
        // Each of the segments+1 steps adds an outer and an inner vertex: 60 segments give 122
        // vertices and 360 triangle indices.
        int nbVertices = segments *2 + 2;
        Vector3[] vertices = new Vector3[nbVertices];
        float angleRad = Mathf.Deg2Rad * angledegree;
        // Starts at angleDegree and after segments steps lands on zero.
        float angleCur = angleRad;
        float angledelta = angleRad / segments;
        for (int i = 0; i < nbVertices; i+=2)
        {
            float cosf = Mathf.Cos(angleCur);
            float sinf = Mathf.Sin(angleCur);

            vertices[i] = new Vector3(radius * cosf, 0, radius * sinf);
            vertices [i + 1] = new Vector3 (innerradius * cosf, 0, innerradius * sinf);
            //模拟顺时针，

            angleCur -= angledelta;

        }

        int nbTriangles = segments * 6;
        int[] triangles = new int[nbTriangles];

        int vert = 0;

        for (int i = 0; i < nbTriangles; i += 6)
        {
            // Two triangles bridge the quad between this outer/inner pair and the next pair.
            triangles[i] = vert; //0
            triangles[i + 1] = vert + 3;//3
            triangles[i + 2] = vert + 1;//1

            triangles[i + 3] = vert + 2; //2
            triangles[i + 4] = vert + 3; //3
            triangles[i + 5] = vert; //0


            vert += 2;
        }

        Vector2[] uv = new Vector2[nbVertices];

        for (int i = 0; i < nbVertices; i++)
        {
            // The outer radius maps to the texture edge, with the centre at 0.5, 0.5.
            uv[i] = new Vector2(vertices[i].x / radius / 2 + 0.5f, vertices[i].z / radius / 2 + 0.5f);
        }

        Mesh msh = new Mesh();
        msh.vertices = vertices;
        msh.triangles = triangles;
        msh.uv = uv;
        
        return msh;

    }
    
    
}
