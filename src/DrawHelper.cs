using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sight area to draw: a fan round the centre from startAngle through angle, or, with
/// calculateVerticeByOut, the outline through its vertices. The drawing is the renderer's.
/// </summary>
public class Sector
{
    public Transform center;
    public float angle;
    public float radius;
    public float innerRadius;
    public float startAngle;
    public Color color = Color.white;
    public Vector3[] vertices;
    public bool calculateVerticeByOut;

    public Sector(Transform center, float angle, float radius)
        : this(center, angle, radius, 0f)
    {
    }

    public Sector(Transform center, float angle, float radius, float innerRadius)
    {
        this.center = center;
        this.angle = angle;
        this.radius = radius;
        this.innerRadius = innerRadius;
    }
}

/// <summary>
/// The sight areas that the renderer draws: each unit's sector list by unit id, and the outline
/// sectors.
/// </summary>
public class DrawHelper
{
    private static DrawHelper s_it = new DrawHelper();
    public static DrawHelper It { get { return s_it; } }

    public Dictionary<int, List<Sector>> sectorsDic = new Dictionary<int, List<Sector>>();
    public List<Sector> secondVersList = new List<Sector>();

    public void TryRemoveSectorList(int id)
    {
        sectorsDic.Remove(id);
    }

    public void RemoveSector(Sector sector)
    {
        secondVersList.Remove(sector);
        foreach (List<Sector> list in sectorsDic.Values)
        {
            list.Remove(sector);
        }
    }
}
