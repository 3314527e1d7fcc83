// Stand-in for ML-Agents (namespaces Unity.MLAgents, .Sensors and .Actuators), which can't be had
// here: a plain replacement with only the members that newOscillatoryModel and the example call.
// There is no trainer; the host runs each decision itself.
using System.Collections.Generic;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;

namespace Unity.MLAgents
{
    public class Agent : MonoBehaviour
    {
        private float reward;
        private float cumulativeReward;
        private float rewardTime;

        public int CompletedEpisodes { get; private set; }

        public virtual void OnEpisodeBegin() { }
        public virtual void CollectObservations(VectorSensor sensor) { }
        public virtual void OnActionReceived(ActionBuffers actions) { }
        public virtual void Heuristic(in ActionBuffers actionsOut) { }

        public void SetReward(float reward)
        {
            StartStepReward();
            cumulativeReward += reward - this.reward;
            this.reward = reward;
        }

        public void AddReward(float increment)
        {
            StartStepReward();
            reward += increment;
            cumulativeReward += increment;
        }

        public float GetCumulativeReward() => cumulativeReward;

        public void EndEpisode()
        {
            CompletedEpisodes++;
            reward = cumulativeReward = 0f;
            OnEpisodeBegin();
        }

        // Decisions come once a physics step, so a step's reward starts at zero once Time.time moves on.
        private void StartStepReward()
        {
            if (rewardTime == Time.time) return;
            reward = 0f;
            rewardTime = Time.time;
        }
    }
}

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        public List<float> Observations { get; } = new List<float>();

        public void AddObservation(float observation) => Observations.Add(observation);
    }
}

namespace Unity.MLAgents.Actuators
{
    public readonly struct ActionSegment<T> where T : struct
    {
        private readonly T[] array;

        public ActionSegment(T[] array) { this.array = array; }

        public T this[int index]
        {
            get => array[index];
            set => array[index] = value;
        }
    }

    public readonly struct ActionBuffers
    {
        public ActionSegment<int> DiscreteActions { get; }

        public ActionBuffers(int[] discreteActions) { DiscreteActions = new ActionSegment<int>(discreteActions); }
    }
}
