using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the path the agent follows: a Catmull-Rom spline through a few control points, the first
/// at the given start and each next one a random step from the last, kept inside the box that the
/// agent normalises positions in.
/// </summary>
public class SplinePathGenerator : MonoBehaviour
{
    public int controlPointCount = 5;
    public float stepSize = 2f;
    public int samplesPerSegment = 10;

    private readonly Vector3 boxMin = new Vector3(-10f, 0f, -10f);
    private readonly Vector3 boxMax = new Vector3(10f, 10f, 10f);
    private List<Vector3> controlPoints = new List<Vector3>();
    private List<Vector3> pathPoints = new List<Vector3>();
    private bool loop;

    public void GeneratePath(bool closedLoop, Vector3 start)
    {
        loop = closedLoop;
        controlPoints = new List<Vector3> { start };
        for (int i = 1; i < controlPointCount; i++)
        {
            Vector3 step = new Vector3(Random.Range(-stepSize, stepSize), Random.Range(-stepSize, stepSize), Random.Range(-stepSize, stepSize));
            controlPoints.Add(ClampToBox(controlPoints[i - 1] + step));
        }

        // A closed loop has one more segment, from the last control point back to the first.
        int segments = closedLoop ? controlPointCount : controlPointCount - 1;
        pathPoints = new List<Vector3>();
        for (int segment = 0; segment < segments; segment++)
        {
            for (int sample = 0; sample < samplesPerSegment; sample++)
            {
                float t = (float)sample / samplesPerSegment;
                Vector3 point = CatmullRom(ControlPoint(segment - 1), ControlPoint(segment), ControlPoint(segment + 1), ControlPoint(segment + 2), t);
                // The spline can overshoot its control points, so samples are kept in the box too.
                pathPoints.Add(ClampToBox(point));
            }
        }
        pathPoints.Add(ClampToBox(ControlPoint(segments)));
    }

    public List<Vector3> GetPathPoints()
    {
        return pathPoints;
    }

    // Wraps around on a closed loop; an open path repeats its end points.
    private Vector3 ControlPoint(int index)
    {
        int count = controlPoints.Count;
        if (loop)
        {
            return controlPoints[(index % count + count) % count];
        }
        return controlPoints[Mathf.Clamp(index, 0, count - 1)];
    }

    private Vector3 ClampToBox(Vector3 point)
    {
        return new Vector3(
            Mathf.Clamp(point.x, boxMin.x, boxMax.x),
            Mathf.Clamp(point.y, boxMin.y, boxMax.y),
            Mathf.Clamp(point.z, boxMin.z, boxMax.z)
        );
    }

    private Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }
}
