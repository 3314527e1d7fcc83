using System.Collections.Generic;
using System.Linq;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;
using Xunit;

// One class, so the tests share the stand-ins' one world in turn, never in parallel.
public class AgentTests
{
    /// <summary>
    /// Follows Main's order: the agent's Start only runs because it is sent by hand, and
    /// OnEpisodeBegin comes after it.
    /// </summary>
    private static newOscillatoryModel Begin()
    {
        newOscillatoryModel agent = Program.BuildScene();
        agent.gameObject.SendMessage("Start");
        agent.OnEpisodeBegin();
        return agent;
    }

    private static Transform Head(newOscillatoryModel agent) => agent.magnets[0].transform;
    /// <summary>
    /// Finds the target by the name "Cube", which the stub's CreatePrimitive gives a cube; if two
    /// objects share that name, GameObject.Find returns the first.
    /// </summary>
    private static Transform Cube() => GameObject.Find("Cube").transform;
    private static LineRenderer Line(newOscillatoryModel agent) => agent.path.GetComponent<LineRenderer>();

    [Fact]
    public void GeneratePath_StartsAtStart_StaysInBox_KeepsNeighboursClose_ClosesLoop_Varies()
    {
        // This test doesn't call BuildScene, so objects from earlier tests stay in the world; only
        // the generator is used.
        SplinePathGenerator generator = new GameObject("Path").AddComponent<SplinePathGenerator>();
        Vector3 start = new Vector3(9f, 0.5f, -9f);
        foreach (bool closedLoop in new[] { false, true })
        {
            generator.GeneratePath(closedLoop, start);
            List<Vector3> points = generator.GetPathPoints();
            // The start lies inside the box, so clamping leaves it unchanged, and at t = 0 the
            // first segment gives exactly its second control point, here the start.
            Assert.True(points[0] == start);
            Assert.All(points, p => Assert.True(p.x >= -10f && p.x <= 10f && p.y >= 0f && p.y <= 10f && p.z >= -10f && p.z <= 10f));
            for (int i = 1; i < points.Count; i++)
            {
                Assert.True(Vector3.Distance(points[i - 1], points[i]) < 1f);
            }
            // A closed loop's last sample is ControlPoint(count), which wraps to index 0, the
            // start; an open path ends on its last random control point instead.
            Assert.Equal(closedLoop, points[points.Count - 1] == start);
        }
        List<Vector3> first = generator.GetPathPoints();
        generator.GeneratePath(true, start);
        // The control points are random, so two closed loops from the same start are expected to
        // differ.
        Assert.NotEqual(first, generator.GetPathPoints());
    }

    [Fact]
    public void Start_PutsTheBlueCubeAtThePathStart_AndDrawsThePath()
    {
        newOscillatoryModel agent = Program.BuildScene();
        agent.gameObject.SendMessage("Start");

        List<Vector3> points = agent.path.GetComponent<SplinePathGenerator>().GetPathPoints();
        Assert.True(Cube().position == Head(agent).position);
        Assert.True(Cube().position == points[0]);
        Assert.False(Cube().GetComponent<Collider>().enabled);
        Assert.Equal(Color.blue, Cube().GetComponent<Renderer>().material.GetColor("_Color"));
        // The line renderer is expected to hold the generator's points, in order and with the same
        // count.
        Assert.Equal(points, Enumerable.Range(0, Line(agent).positionCount).Select(Line(agent).GetPosition));
    }

    [Fact]
    public void OnEpisodeBegin_StartsANewPathAtTheHead_AndStopsIt()
    {
        newOscillatoryModel agent = Begin();
        Rigidbody body = agent.magnets[0].RigidBody;
        // Nonzero speeds and a moved head show that OnEpisodeBegin resets them.
        body.velocity = body.angularVelocity = new Vector3(1f, 2f, 3f);
        Head(agent).position = new Vector3(3f, 4f, -2f);

        agent.OnEpisodeBegin();

        Assert.True(Line(agent).GetPosition(0) == Head(agent).position);
        Assert.True(Cube().position == Head(agent).position);
        Assert.True(body.velocity == Vector3.zero && body.angularVelocity == Vector3.zero);
    }

    [Fact]
    public void CollectObservations_Gives18_StartingWithTheNormalisedWayToTheTarget()
    {
        newOscillatoryModel agent = Begin();
        Head(agent).position = Cube().position + new Vector3(2f, 1f, -4f);
        VectorSensor sensor = new VectorSensor();

        agent.CollectObservations(sensor);

        Assert.Equal(18, sensor.Observations.Count);
        // x and z span 20 units and y 10, all mapped onto 10; the sensor orders them x, z, y.
        Assert.Equal(new[] { -1f, 2f, -1f }, sensor.Observations.Take(3).Select(v => (float)System.Math.Round(v, 4)));
    }

    [Fact]
    public void OnActionReceived_TurnsTheHead_AndTailDragPushesItBack()
    {
        newOscillatoryModel agent = Begin();
        // The field asked for lies in the plane of the field axis and its horizontal normal. With
        // the moment along that normal, the torque has no part along the axis unless the coils
        // add a field out of that plane.
        Vector3 axis = (Line(agent).GetPosition(1) - Line(agent).GetPosition(0)).normalized;
        Vector3 across = Vector3.Cross(axis, Vector3.up);
        // Turns the head about the vertical axis by atan2(x, z), so that its forward axis points
        // along the horizontal normal.
        Head(agent).rotation = Quaternion.AngleAxis(System.MathF.Atan2(across.x, across.z) * Mathf.Rad2Deg, Vector3.up);
        Transform tail = GameObject.Find("Tail2").transform;
        // A unit velocity along the tail's forward axis; drag is then read back from the head
        // along that same direction.
        tail.GetComponent<Rigidbody>().velocity = tail.forward;
        Vector3 tailForward = tail.forward;
        Quaternion rotation = Head(agent).rotation;

        Program.Step(agent, 1, "");

        Assert.NotEqual(rotation, Head(agent).rotation);
        Assert.Equal(0f, Vector3.Dot(agent.magnets[0].RigidBody.angularVelocity.normalized, axis), 3);
        float drag = Vector3.Dot(agent.magnets[0].RigidBody.velocity, tailForward);
        // One step of 0.02 at mass 1 turns a force of -2 × tailForce along the tail's forward axis
        // into this change in the head's velocity.
        Assert.Equal(-2f * agent.tailForce * Program.FixedStep, drag, 4);
    }

    [Fact]
    public void OnActionReceived_FirstStepAtThePathStart_MovesTheTargetAndPaysProgress()
    {
        newOscillatoryModel agent = Begin();

        Program.Step(agent, 1, "");

        // Starting on the first path point, a single step is expected to move the target on to the
        // second.
        Assert.True(Cube().position == Line(agent).GetPosition(1));
        // No alignment reward while the head sits on the target, less the time penalty.
        Assert.Equal(100f / (Line(agent).positionCount - 1) - 0.1f, agent.GetCumulativeReward(), 4);
    }

    [Fact]
    public void OnActionReceived_OnTheTargetEachStep_WalksThePathAndEndsAsReached()
    {
        newOscillatoryModel agent = Begin();
        int count = Line(agent).positionCount;
        int step = 0;
        while (agent.CompletedEpisodes == 0 && step < 1000)
        {
            // Keeps the head on the target, so each step advances the target by one point until
            // the path runs out.
            Head(agent).position = Cube().position;
            Program.Step(agent, ++step, "");
        }

        // The episode ends after exactly as many steps as the line has points, and the new
        // episode's path starts at the target.
        Assert.Equal(count, step);
        Assert.Equal(1, agent.CompletedEpisodes);
        Assert.True(Line(agent).GetPosition(0) == Cube().position);
    }

    [Fact]
    public void OnActionReceived_LeftBehind_EndsTheEpisodeAfterStep1001()
    {
        newOscillatoryModel agent = Begin();
        // Far above the box's top at y = 10, so the head never reaches the target.
        Head(agent).position = new Vector3(0f, 100f, 0f);
        for (int step = 1; step <= 1000; step++)
        {
            Program.Step(agent, step, "");
        }
        Assert.Equal(0, agent.CompletedEpisodes);

        // The episode only ends on step 1001, after a full 1000 steps have passed without one.
        Program.Step(agent, 1001, "");

        Assert.Equal(1, agent.CompletedEpisodes);
    }

    [Fact]
    public void Heuristic_MapsArrowsQEAndADToTheFourBranches()
    {
        newOscillatoryModel agent = Begin();
        // Q, A, Up and Right give action 2 in every branch, E, D, Down and Left give 0, and no key
        // gives 1.
        foreach ((KeyCode[] keys, int[] expected) in new[]
        {
            (new[] { KeyCode.Q, KeyCode.A, KeyCode.UpArrow, KeyCode.RightArrow }, new[] { 2, 2, 2, 2 }),
            (new[] { KeyCode.E, KeyCode.D, KeyCode.DownArrow, KeyCode.LeftArrow }, new[] { 0, 0, 0, 0 }),
            (new KeyCode[0], new[] { 1, 1, 1, 1 }),
        })
        {
            Input.heldKeys.Clear();
            Input.heldKeys.UnionWith(keys);
            int[] actions = new int[4];
            agent.Heuristic(new ActionBuffers(actions));
            Assert.Equal(expected, actions);
        }
    }
}
