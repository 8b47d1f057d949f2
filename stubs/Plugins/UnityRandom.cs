// Stand-in for the UnityRandom helper library (not on this machine): random points on UnityEngine.Random.
using UnityEngine;

public class UnityRandom
{
    /// <summary>
    /// A point spread uniformly over the unit disk.
    /// </summary>
    public Vector2 PointInADisk()
    {
        float r = Mathf.Sqrt(Random.Range(0f, 1f));
        float a = Random.Range(0f, 2f * Mathf.PI);
        return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
    }
}
