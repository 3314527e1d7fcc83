// The engine's part, on the stand-ins in stubs/: builds the scene that newOscillatoryModel
// expects, sends Start, begins the first episode, then for each line of standard input holds the
// keys it names, runs one decision as ML-Agents does and one physics step, and prints a line.
using System;
using System.Globalization;
using System.Linq;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;

public static class Program
{
    public const float FixedStep = 0.02f;

    /// <summary>Empties the world, as loading a scene does, and builds the swimmer, the path and the agent.</summary>
    public static newOscillatoryModel BuildScene()
    {
        foreach (Transform old in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            UnityEngine.Object.Destroy(old.gameObject);
        }
        GameObject head = new GameObject("Head");
        head.AddComponent<Rigidbody>();
        head.AddComponent<magnet>();
        head.transform.position = new Vector3(0f, 5f, 0f);
        AddPart("NP", head, 0.25f);
        AddPart("SP", head, -0.25f);
        for (int i = 1; i <= 3; i++)
        {
            AddPart("Tail" + i, head, -0.25f - 0.5f * i).AddComponent<Rigidbody>();
        }

        GameObject path = new GameObject("Path");
        path.AddComponent<SplinePathGenerator>();
        path.AddComponent<LineRenderer>();

        newOscillatoryModel agent = new GameObject("Agent").AddComponent<newOscillatoryModel>();
        agent.path = path;
        return agent;
    }

    private static GameObject AddPart(string name, GameObject parent, float z)
    {
        GameObject part = new GameObject(name);
        part.transform.parent = parent.transform;
        part.transform.localPosition = new Vector3(0f, 0f, z);
        return part;
    }

    /// <summary>One decision with the named keys held, then one physics step.</summary>
    public static string Step(newOscillatoryModel agent, int step, string keys)
    {
        Input.heldKeys.Clear();
        foreach (string key in keys.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            Input.heldKeys.Add(Enum.Parse<KeyCode>(key));
        }
        VectorSensor sensor = new VectorSensor();
        agent.CollectObservations(sensor);
        int[] actions = new int[4];
        agent.Heuristic(new ActionBuffers(actions));
        agent.OnActionReceived(new ActionBuffers(actions));
        Physics.Simulate(FixedStep);

        string observations = string.Join(" ", sensor.Observations.Select(value => value.ToString("0.###", CultureInfo.InvariantCulture)));
        return string.Format(CultureInfo.InvariantCulture, "step {0} | actions {1} | observations {2} | reward {3:0.###} | episodes {4}",
            step, string.Join(" ", actions), observations, agent.GetCumulativeReward(), agent.CompletedEpisodes);
    }

    private static void Main()
    {
        newOscillatoryModel agent = BuildScene();
        agent.gameObject.SendMessage("Start");
        agent.OnEpisodeBegin();
        string line;
        for (int step = 1; (line = Console.ReadLine()) != null; step++)
        {
            Console.WriteLine(Step(agent, step, line));
        }
    }
}
