using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using MathNet.Numerics.LinearAlgebra;


public class newOscillatoryModel : Agent
{
    public magnet[] magnets;
    Rigidbody rBody;
    int totalSteps;
    public GameObject path;
    private LineRenderer lineRenderer;
    private int currentPointIndex;
    private SplinePathGenerator splinePathGenerator;
    /// <summary>
    /// Maps the eight coil currents to a field vector: each row is one field component (x, y, z)
    /// and each column is one coil's contribution per unit current.
    /// </summary>
    private readonly double[,] Bvec = new double[,]
    {
        { -0.3784, -0.6537, 0.3784, 0.6537, -0.4818, -0.165, 0.4818, 0.165 },
        { 0.0457, 0.0457, 0.0457, 0.0457, 0.6525, 0.6525, 0.6525, 0.6525 },
        { -0.6537, 0.3784, 0.6537, -0.3784, -0.165, 0.4818, 0.165, -0.4818 }
    };

    /// <summary>
    /// Replaced wholesale by GenerateNewPath each episode.
    /// </summary>
    private List<Vector3> pathPoints = new List<Vector3>();

    private string resetReason = "";
    Vector3 agentPos = Vector3.zero;
    Vector3 targetPos = Vector3.zero;
    /// <summary>
    /// Stored each step but never read.
    /// </summary>
    float previousDistXYZ = float.MaxValue;
    private Queue<Vector3> positionHistory = new Queue<Vector3>();
    private Queue<float> forwardHistory = new Queue<float>();
    private Queue<float> rightwardHistory = new Queue<float>();
    private Queue<float> upwardHistory = new Queue<float>();
    private GameObject cube;
    private float dist_xyz;
     private Vector3 startingVector;
    private Vector3 currentTiltedAxis; 
    /// <summary>
    /// Every history queue is kept at exactly this length, so each one always adds the same number
    /// of observations.
    /// </summary>
    private const int HistorySize = 4;
    private const int MovementHistorySize = 10;
    float threshold = 0.5f;
    float goal_threshold = 0.4f;
    private Queue<float> movementHistory = new Queue<float>();
    private int stepCounter = 0;
    /// <summary>
    /// Starts at float.MaxValue so the first ten-step window always counts as an improvement.
    /// </summary>
    private float baselineDistance = float.MaxValue;
    private float constantFieldYAction;
    private float frequencyAction;
    private float B_yAction;
    private float cumulativeXAngle;
    private float cumulativeZAngle;
    private float currentValue = 4f;
    private float frequency = 1f;
    private float torqueConstant = 1f;
    private float B_y = 1f;
    private float constantFieldY = 1f;
    public float tailForce = 1f;

    private void Start()
    {
        magnets = FindObjectsOfType<magnet>();
        // Assume each magnet has its own Rigidbody component
        foreach (magnet magnet in magnets)
        {
            magnet.RigidBody = magnet.GetComponent<Rigidbody>();
        }
        // The agent's own rigidbody is the first magnet's, the same one that receives torque and
        // tail force.
        rBody = magnets[0].GetComponent<Rigidbody>();

        // Get the SplinePathGenerator component
        splinePathGenerator = path.GetComponent<SplinePathGenerator>();
        if (splinePathGenerator == null)
        {
            Debug.LogError("SplinePathGenerator component not found on the path GameObject.");
            return;
        }

        // Get the LineRenderer component
        lineRenderer = path.GetComponent<LineRenderer>();
        if (lineRenderer == null)
        {
            Debug.LogError("LineRenderer component not found on the path GameObject.");
            return;
        }

        // Initialize the path
        GenerateNewPath();
        
        // Initialize the cube object at the first path point
        cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // Both early returns above leave the cube unset, so this line runs only when both path
        // components exist.
        cube.transform.position = pathPoints[currentPointIndex];
        cube.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f); // Set the size of the cube

        // Set the color of the cube to blue
        cube.GetComponent<Renderer>().material.SetColor("_Color", Color.blue);

        // Disable the cube's collider
        cube.GetComponent<Collider>().enabled = false;
        Debug.Log($"Current point index: {currentPointIndex}");
    }

        private void GenerateNewPath()
    {
        if (splinePathGenerator != null)
        {
            // The path is regenerated from wherever the first magnet currently sits, so each
            // episode starts at the swimmer.
            splinePathGenerator.GeneratePath(false, magnets[0].transform.position);  // Pass the magnet's starting position
            pathPoints = splinePathGenerator.GetPathPoints();
            if (pathPoints.Count > 0)
            {
                lineRenderer.positionCount = pathPoints.Count;
                lineRenderer.SetPositions(pathPoints.ToArray());
            }
            else
            {
                Debug.LogError("No path points generated by SplinePathGenerator.");
            }
        }
        else
        {
            Debug.LogError("SplinePathGenerator component is not assigned.");
        }
    }

    public override void OnEpisodeBegin()
    {
        GenerateNewPath();

        totalSteps = 0;


        if (pathPoints.Count == 0)
        {
            Debug.LogError("No path points available. Ending episode.");
            EndEpisode();
        }
        if (pathPoints.Count >= 2)
        {
            // The tilted field axis starts along the first path segment, so the swimmer initially
            // points down the path.
            startingVector = pathPoints[1] - pathPoints[0];
            currentTiltedAxis = startingVector.normalized;
        }
        movementHistory.Clear();
        stepCounter = 0;
        baselineDistance = float.MaxValue;
        foreach (magnet magnet in magnets)
        {
            var rBody = magnet.GetComponent<Rigidbody>();
            rBody.velocity = Vector3.zero;
            rBody.angularVelocity = Vector3.zero;
        }

        // Reset agent's position and velocity
        rBody.angularVelocity = Vector3.zero;
        rBody.velocity = Vector3.zero;

        // Initialize the current point to the first point in the path
        currentPointIndex = 0;

        // Reset state variables
        resetReason = "";
        positionHistory.Clear();
        forwardHistory.Clear();
        rightwardHistory.Clear();
        upwardHistory.Clear();

        // Initialize history for observations
        previousDistXYZ = float.MaxValue;

        Vector3 firstPosition = magnets[0].transform.position;

        // Prefills the histories with the start position and zero alignments; CollectObservations
        // logs an error and adds nothing while any queue holds fewer than HistorySize entries.
        for (int i = 0; i < HistorySize; i++)
        {
            positionHistory.Enqueue(firstPosition);
            forwardHistory.Enqueue(0f);
            rightwardHistory.Enqueue(0f);
            upwardHistory.Enqueue(0f);
        }

        // Normalize accumulated rotation angles
        cumulativeXAngle = Mathf.Repeat(cumulativeXAngle, 360f);
        cumulativeZAngle = Mathf.Repeat(cumulativeZAngle, 360f);
        currentValue = 4f; 

        // Initialize the cube object at the first path point
        if (pathPoints.Count > 0)
        {
            cube.transform.position = pathPoints[0];
        }
        else
        {
            Debug.LogError("Path points are not generated.");
        }
        

        totalSteps = 0;
        rBody.angularVelocity = Vector3.zero;
        rBody.velocity = Vector3.zero;
        // Assuming rBody is the agent's rigidbody
        currentPointIndex = 0;
        resetReason = "";

    }
    // Update the history queue with new data
    private void UpdateHistory(Vector3 position, float forwardAlign, float rightwardAlign, float upwardAlign)
    {
        // Sliding window: the oldest entry is dropped first so the length stays at HistorySize.
        if (positionHistory.Count >= HistorySize)
        {
            positionHistory.Dequeue();
            forwardHistory.Dequeue();
            rightwardHistory.Dequeue();
            upwardHistory.Dequeue();
        }
        positionHistory.Enqueue(position);
        forwardHistory.Enqueue(forwardAlign);
        rightwardHistory.Enqueue(rightwardAlign);
        upwardHistory.Enqueue(upwardAlign);
    }

    // Normalize a Vector3 value from one range to another
    private Vector3 NormalizeVector(Vector3 value, float min, float max, float newMin, float newMax)
    {
        return new Vector3(
            NormalizeValue(value.x, min, max, newMin, newMax),
            NormalizeValue(value.y, min, max, newMin, newMax),
            NormalizeValue(value.z, min, max, newMin, newMax)
        );
    }
 
    public override void CollectObservations(VectorSensor sensor)
    {
        if (magnets.Length == 0 || magnets[0] == null)
        {
            Debug.LogError("CollectObservations: Missing references.");
            return;
        }

        if (currentPointIndex < 0 || currentPointIndex >= pathPoints.Count)
        {
            Debug.LogError("CollectObservations: currentPointIndex is out of bounds.");
            return;
        }

        if (positionHistory.Count < HistorySize || forwardHistory.Count < HistorySize || rightwardHistory.Count < HistorySize || upwardHistory.Count < HistorySize)
        {
            Debug.LogError("CollectObservations: History queues do not contain enough data.");
            return;
        }

        Vector3 currentMagnetPos = magnets[0].transform.position;

        // Normalize the current and target positions using different ranges for X, Y, and Z
        agentPos.x = NormalizeValue(magnets[0].transform.position[0], -10f, 10f, -5f, 5f); 
        agentPos.y = NormalizeValue(magnets[0].transform.position[2], -10f, 10f, -5f, 5f);
        // These normalized positions are cached in fields and reused by OnActionReceived to
        // compute dist_xyz, so the waypoint thresholds are in this normalized space, not world
        // units.
        agentPos.z = NormalizeValue(magnets[0].transform.position[1], 0f, 10f, -5f, 5f);
        
        targetPos.x = NormalizeValue(cube.transform.position[0], -10f, 10f, -5f, 5f); 
        targetPos.y = NormalizeValue(cube.transform.position[2], -10f, 10f, -5f, 5f);
        targetPos.z = NormalizeValue(cube.transform.position[1], 0f, 10f, -5f, 5f);

        // Log the normalized positions for debugging purposes
        Debug.Log($"agentPos: {agentPos}");

        // Compute the direction to the next path point
        // Unlike toTargetPosition, this direction is taken in world space and is unit length.
        Vector3 toPathPoint = (pathPoints[currentPointIndex] - currentMagnetPos).normalized;
        Vector3 toTargetPosition = targetPos - agentPos; // Vector pointing to the target position
        sensor.AddObservation(toTargetPosition.x); // X-axis difference
        sensor.AddObservation(toTargetPosition.y); // Y-axis difference
        sensor.AddObservation(toTargetPosition.z); //Z-axis difference

        // Compute the forward, rightward, and upward alignments
        float forwardAlignment = Vector3.Dot(currentTiltedAxis, toPathPoint);
        // Only the vertical component of the cross product is kept, so this is a signed left/right
        // measure about the world up axis.
        float rightwardAlignment = Vector3.Cross(currentTiltedAxis, toPathPoint).y; // Compute the y-axis cross product
        float angleToUpward = Vector3.Angle(Vector3.up, currentTiltedAxis);
        // An angle of 0 to 180 degrees maps to -5 to 5, so a horizontal axis (90 degrees) gives 0.
        float normalizedUpwardAlignment = NormalizeValue(angleToUpward, 0f, 180f, -5f, 5f); // Normalized upward alignment

        // Normalize the forward, rightward, and upward alignments
        float normalizedForwardAlignment = NormalizeValue(forwardAlignment, -1f, 1f, -5f, 5f);
        float normalizedRightwardAlignment = NormalizeValue(rightwardAlignment, -1f, 1f, -5f, 5f);

        
        // Update the history queues
        UpdateHistory(currentMagnetPos, normalizedForwardAlignment, normalizedRightwardAlignment, normalizedUpwardAlignment);

        // Add forwardAlignments to the sensor
        foreach (float alignment in forwardHistory)
        {
            sensor.AddObservation(alignment);
        }

        // Add rightwardAlignments to the sensor
        foreach (float alignment in rightwardHistory)
        {
            sensor.AddObservation(alignment);
        }

        // Add upwardAlignments to the sensor
        foreach (float alignment in upwardHistory)
        {
            sensor.AddObservation(alignment);
        }


        // Add current alignments to the sensor
        
        sensor.AddObservation(normalizedForwardAlignment);
        sensor.AddObservation(normalizedRightwardAlignment);
        sensor.AddObservation(normalizedUpwardAlignment);
        Debug.Log($"NormedValues: Forward: {normalizedForwardAlignment}, Rightward: {normalizedRightwardAlignment}, Upward: {normalizedUpwardAlignment}");
    }

    Vector3 NormalizeVector3ToRange(Vector3 vector, float min, float max)
    {
        // Define a range for all components of the vector
        // Example: Range of -20 to 20 for all components
        const float minComponent = -20f;
        const float maxComponent = 20f;
        const float minY = -10f;
        const float maxY = 10f;

        // Normalize the components to the specified range
        float normalizedX = NormalizeValue(vector.x, minComponent, maxComponent, min, max);
        float normalizedY = NormalizeValue(vector.y, minY, maxY, min, max);
        float normalizedZ = NormalizeValue(vector.z, minComponent, maxComponent, min, max);

        return new Vector3(normalizedX, normalizedY, normalizedZ);
    }


     private float NormalizeValue(float value, float valueMin, float valueMax, float normMin, float normMax)
    {
        // Linear remap with no clamping, so inputs outside [valueMin, valueMax] map outside
        // [normMin, normMax]. For example, 0 in -1..1 to -5..5 gives 0, and 0.5 gives 2.5.
        return normMin + (value - valueMin) * (normMax - normMin) / (valueMax - valueMin);
    }

  public override void OnActionReceived(ActionBuffers actionBuffers)
    {

        // Clears motion from the previous step so each step's displacement comes only from the
        // torque and force applied below.
        rBody.velocity = Vector3.zero;
        rBody.angularVelocity = Vector3.zero;

        

        // Ensure actions are within a valid range
        int B_yAction = actionBuffers.DiscreteActions[0];
        int constantFieldYAction = actionBuffers.DiscreteActions[1];

        // Update B_y based on discrete actions
        switch (B_yAction)
        {
            case 0:
                B_y -= 0.25f;
                break;
            case 1:
                break;
            case 2:
                B_y += 0.25f;
                break;
        }

        // Update constantFieldY based on discrete actions
        switch (constantFieldYAction)
        {
            case 0:
                constantFieldY -= 0.25f;
                break;
            case 1:
                
                break;
            case 2:
                constantFieldY += 0.25f;
                break;
        }

        // Clamp B_y and constantFieldY to their respective ranges with wrapping
        if (B_y > 1f)
        {
            B_y = -1f;
        }
        else if (B_y < -1f)
        {
            B_y = 1f;
        }

        if (constantFieldY > 1f)
        {
            constantFieldY = -1f;
        }
        else if (constantFieldY < -1f)
        {
            constantFieldY = 1f;
        }

        // Handle the tilt angle options separately
        int xTiltAngleAction = actionBuffers.DiscreteActions[2];
        int zTiltAngleAction = actionBuffers.DiscreteActions[3];
        // Indices 0, 1 and 2 give -5, 0 and +5 degrees per step.
        float xTiltAngle = (xTiltAngleAction - 1) * 5f;
        float zTiltAngle = (zTiltAngleAction - 1) * 5f;
        
        // The tilt accumulates across steps because the previous axis is fed back in.
        currentTiltedAxis = CalculateTiltedAxis(currentTiltedAxis, xTiltAngle, zTiltAngle);
        currentTiltedAxis = currentTiltedAxis.normalized;

        ApplyOscillatoryMagneticFieldWithSteering(magnets[0], currentTiltedAxis, B_y, constantFieldY, frequency); 
        


        // AddTorque and AddForce are applied in the next physics step, so zeroing the velocities
        // here does not cancel them.
        rBody.velocity = Vector3.zero;
        rBody.angularVelocity = Vector3.zero;

        
        Vector3 agentPosition = magnets[0].transform.position;
        float distanceToNextPoint = Vector3.Distance(agentPosition, pathPoints[currentPointIndex]);
        Vector3 directionToNextPoint = (pathPoints[currentPointIndex] - agentPosition).normalized;
        // This measures the magnet's own forward direction, not the tilted field axis used in the
        // observations.
        float forwardAlignment = Vector3.Dot(magnets[0].transform.forward, directionToNextPoint);
        float normalizedForwardAlignment = NormalizeValue(forwardAlignment, -1f, 1f, -5f, 5f);

        // Calculate dist_xyz
        dist_xyz = Mathf.Abs(Vector3.Distance(agentPos, targetPos));
        Debug.Log($"Normalized distance: {dist_xyz}, forward alignment: {normalizedForwardAlignment}");
        // Direction alignment reward or penalty
        if(normalizedForwardAlignment > 2.5)
        {
            // SetReward replaces any reward accumulated earlier in this step; the AddReward calls
            // below stack on top of it.
            SetReward(0.5f);
        }
        else
        {
            SetReward(Mathf.Abs(normalizedForwardAlignment)*0.1f);
        }
        // Time penalty to encourage faster completion
        AddReward(-0.1f);

        if (movementHistory.Count >= MovementHistorySize)
        {
            movementHistory.Dequeue(); // Remove the oldest entry if the queue is full
        }
        movementHistory.Enqueue(distanceToNextPoint); // Add the current distance to the queue
        stepCounter++;

        // Check the mean distance every MovementHistorySize steps
        if (stepCounter >= MovementHistorySize)
        {
            // Calculate the mean distance
            float meanDistance = 0;
            foreach (float dist in movementHistory)
            {
                meanDistance += dist;
            }
            meanDistance /= movementHistory.Count;



            // Reward based on the mean distance
            if (meanDistance < baselineDistance)
            {
                // Reward is inversely proportional to the mean distance
                // The bonus grows as the mean distance shrinks, e.g. a mean of 0.5 gives 1/0.5 ×
                // 10 = 20.
                float directionOutput = 1f / meanDistance; 
                AddReward(Mathf.Abs(directionOutput)*10);
                Debug.Log($"note reward direction {directionOutput}");
            }
            else
            {
                // Penalty when the mean distance is greater than or equal to baselineDistance
                AddReward(-Mathf.Abs(dist_xyz) *10);
                Debug.Log($"note penalise direction, {Mathf.Abs(dist_xyz) *0.1f}");
            }
            


            // Update the baseline distance
            baselineDistance = meanDistance;
            

            // Reset step counter
            stepCounter = 0;
        }
        
        previousDistXYZ = dist_xyz;

        // Update the current point index to the next path point if the agent has reached the threshold
        if(currentPointIndex < pathPoints.Count - 1)
        {
            if (dist_xyz < threshold)
            {
                currentPointIndex++;
                if (currentPointIndex > 0) // Skip the first element
                {
                    // Calculate progress as a percentage of the total points remaining
                    float progressReward = 100f * currentPointIndex / (pathPoints.Count - 1);
                    AddReward(progressReward);
                }
                // Moves the target cube, which CollectObservations reads as targetPos.
                cube.transform.position = pathPoints[currentPointIndex];

            }
        }
        else if (dist_xyz < goal_threshold)
        {
                resetReason = "Reached final goal";
                AddReward(100f);
                EndEpisode();
        }
        totalSteps++;

        // Caps episodes at 1001 actions.
        if(totalSteps > 1000)
        {
            resetReason = "Exceeded Max Steps";
            EndEpisode();
        }
    }
 
    private Vector3 CalculateTiltedAxis(Vector3 currentTiltedAxis, float xTiltAngle, float zTiltAngle)
    {
        Vector3 normalizedTiltedAxis = currentTiltedAxis.normalized;

        // A frame built around the axis relative to world up: rightVector is horizontal, and
        // upVector is perpendicular to both.
        Vector3 rightVector = Vector3.Cross(Vector3.up, normalizedTiltedAxis).normalized;
        Vector3 upVector = Vector3.Cross(normalizedTiltedAxis, rightVector).normalized;

        // Only one tilt is applied per step; a nonzero X tilt takes priority, and the Z tilt is
        // ignored in that case.
        if (xTiltAngle != 0f)
        {
            normalizedTiltedAxis = Quaternion.AngleAxis(xTiltAngle, rightVector) * normalizedTiltedAxis;
        }
        else if (zTiltAngle != 0f)
        {
            normalizedTiltedAxis = Quaternion.AngleAxis(zTiltAngle, upVector) * normalizedTiltedAxis;
        }

        return normalizedTiltedAxis;
    }

 
    void ApplyOscillatoryMagneticFieldWithSteering(magnet magnet, Vector3 rotationAxis, float B_y, float constantFieldY, float frequency)
    {
        // Assume each magnet has its own Rigidbody component
        Rigidbody magnetRb = magnet.RigidBody;

        Vector3 normalizedRotationAxis = rotationAxis.normalized;

        // Calculate the direction of the magnet along its transform.forward axis
        float directionSign = Vector3.Dot(magnet.transform.forward, rotationAxis) >= 0 ? 1f : -1f;

        // Constant magnetic field along the specified axis
        Vector3 constantFieldDirection = constantFieldY * normalizedRotationAxis;

        // Oscillatory magnetic field perpendicular to the rotation axis (with sign following rotation direction)
        Vector3 perpendicularVector = Vector3.Cross(normalizedRotationAxis, Vector3.up).normalized;

        // The cross product with world up vanishes when the axis is vertical, so world right is
        // used as the fallback reference.
        if (perpendicularVector == Vector3.zero)
        {
            // If rotationAxis is parallel to Vector3.up, use a different axis to get a valid perpendicular vector
            perpendicularVector = Vector3.Cross(normalizedRotationAxis, Vector3.right).normalized;
        }

        Vector3 oscillatoryFieldDirection = B_y * directionSign * perpendicularVector;

        // Combine the constant and oscillatory fields
        Vector3 magneticField = constantFieldDirection + oscillatoryFieldDirection;
        Debug.Log($"Calculated Magnetic Field: {magneticField}");

        // Calculate the desired magnetic field direction for steering
        Vector3 desiredMagneticField = CalculateDesiredMagneticField(magneticField);
        Vector3 desiredMagneticFieldDirection = desiredMagneticField.normalized;

        // Get the child objects NP and SP from the magnet GameObject
        Transform npTransform = magnet.transform.Find("NP");
        Transform spTransform = magnet.transform.Find("SP");

        if (npTransform != null && spTransform != null)
        {
            // Calculate magnetic moment from NP to SP
            Vector3 magneticMoment = (npTransform.position - spTransform.position).normalized;

            // Calculate torque to align the magnet with the desired magnetic field
            Vector3 torqueToAlign = Vector3.Cross(helicalConfig.mag_moment * magneticMoment, desiredMagneticFieldDirection);
            // Check for NaN values in torque
        
            if (float.IsNaN(torqueToAlign.x) || float.IsNaN(torqueToAlign.y) || float.IsNaN(torqueToAlign.z))
            {
                Debug.LogError("Torque contains NaN values!");
                return;
            }

            magnetRb.AddTorque(torqueToAlign * torqueConstant);
            

            // Visualize the desired magnetic field direction
            Debug.DrawLine(magnet.transform.position, magnet.transform.position + desiredMagneticFieldDirection * 10f, Color.blue);
        }
        else
        {
            Debug.LogError("NP or SP child objects not found on the magnet!");
        }
        // Tail drag is applied to the head magnet's rigidbody, scaled by tailForce.
        Vector3 swimmerForce = CalculateSwimmerKinematics(magnet);
        magnetRb.AddForce(swimmerForce * tailForce);
        
    }

    Vector3 CalculateDesiredMagneticField(Vector3 magneticField)
    {
        // Convert magneticField to a Vector<double>
        var magneticFieldVector = ConvertToMathNetVector(magneticField);

        // Convert Bvec to a Matrix<double>

        var BvecMatrix = Matrix<double>.Build.DenseOfArray(Bvec);

        // Compute the currents using pseudo-inverse
        var currents = BvecMatrix.PseudoInverse().Multiply(magneticFieldVector);

        // Calculate the normalized currents
        double maxCurrent = currents.AbsoluteMaximum();

        for (int i = 0; i < currents.Count; i++)
        {
            // Scales the currents so the largest in size becomes 4. For example, currents -1, 0, 3
            // become -4/3, 0, 4. This keeps their ratios, so the field keeps its direction.
            currents[i] = 4 * currents[i] / maxCurrent;
        }
        Debug.Log($"currents: {currents}");
        // Maps the rescaled currents back through the coil matrix to get the field they would
        // actually produce.
        var desiredMagneticField = BvecMatrix.Multiply(currents);

        // Convert the result back to Vector3 and return
        return ConvertToVector3(desiredMagneticField);
    }

    private MathNet.Numerics.LinearAlgebra.Vector<double> ConvertToMathNetVector(Vector3 vec)
    {
        return MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(new double[] { vec.x, vec.y, vec.z });
    }

    private Vector3 ConvertToVector3(MathNet.Numerics.LinearAlgebra.Vector<double> vec)
    {
        return new Vector3((float)vec[0], (float)vec[1], (float)vec[2]);
    }

    Vector3 CalculateSwimmerKinematics(magnet magnet)
    {

        // Tails are looked up by scene name on every call, so exactly these object names must
        // exist.
        GameObject tail1 = GameObject.Find("Tail1");
        GameObject tail2 = GameObject.Find("Tail2");
        GameObject tail3 = GameObject.Find("Tail3");
        Rigidbody tail1Rb = tail1.GetComponent<Rigidbody>();
        Rigidbody tail2Rb = tail2.GetComponent<Rigidbody>();
        Rigidbody tail3Rb = tail3.GetComponent<Rigidbody>();

    // Calculate the velocity directions
        Vector3 tail1Velocity = tail1Rb.velocity;
        Vector3 tail2Velocity = tail2Rb.velocity;
        Vector3 tail3Velocity = tail3Rb.velocity;

    // Get the forward and right directions for each tail
        Vector3 tail1Forward = tail1.transform.forward;
        Vector3 tail1Right = tail1.transform.right;

        Vector3 tail2Forward = tail2.transform.forward;
        Vector3 tail2Right = tail2.transform.right;

        Vector3 tail3Forward = tail3.transform.forward;
        Vector3 tail3Right = tail3.transform.right;

    // Damping coefficients
        float dampingCoefficientForward = 2f;  // Adjust this value based on your specific damping requirements
        float dampingCoefficientRight = 1f;  // Adjust this value based on your specific damping requirements

    // Calculate damping forces for tail1
        float tail1ForwardForce = -dampingCoefficientForward * Vector3.Dot(tail1Velocity, tail1Forward);
        float tail1RightForce = -dampingCoefficientRight * Vector3.Dot(tail1Velocity, tail1Right);
        Vector3 tail1DampingForce = tail1ForwardForce * tail1Forward + tail1RightForce * tail1Right;

    // Calculate damping forces for tail2
        float tail2ForwardForce = -dampingCoefficientForward * Vector3.Dot(tail2Velocity, tail2Forward);
        float tail2RightForce = -dampingCoefficientRight * Vector3.Dot(tail2Velocity, tail2Right);
        Vector3 tail2DampingForce = tail2ForwardForce * tail2Forward + tail2RightForce * tail2Right;

    // Calculate damping forces for tail3
        float tail3ForwardForce = -dampingCoefficientForward * Vector3.Dot(tail3Velocity, tail3Forward);
        float tail3RightForce = -dampingCoefficientRight * Vector3.Dot(tail3Velocity, tail3Right);
        Vector3 tail3DampingForce = tail3ForwardForce * tail3Forward + tail3RightForce * tail3Right;

    // Sum the damping forces
        Vector3 totalDampingForce = tail1DampingForce + tail2DampingForce + tail3DampingForce;

        return totalDampingForce;
}
/// <summary>
/// Keyboard control uses the same action layout as training: index 0 is B_y, index 1 is
/// constantFieldY, index 2 is X tilt and index 3 is Z tilt, each with 0 = decrease, 1 = hold and 2
/// = increase.
/// </summary>
public override void Heuristic(in ActionBuffers actionBuffers)
{
    // Get the action segment for discrete actions
    ActionSegment<int> discreteActions = actionBuffers.DiscreteActions;

    // Handle X tilt control
    if (Input.GetKey(KeyCode.UpArrow))  // Tilt positive
    {
        discreteActions[2] = 2;
    }
    else if (Input.GetKey(KeyCode.DownArrow))  // Tilt negative
    {
        discreteActions[2] = 0;
    }
    else
    {
        discreteActions[2] = 1;  // No tilt
    }
    // Handle Z tilt control
    if (Input.GetKey(KeyCode.RightArrow))  // Tilt positive
    {
        discreteActions[3] = 2;
    }
    else if (Input.GetKey(KeyCode.LeftArrow))  // Tilt negative
    {
        discreteActions[3] = 0;
    }
    else
    {
        discreteActions[3] = 1;  // No tilt
    }

    // Handle B_y Control
    if (Input.GetKey(KeyCode.Q))  // Increase B_y
    {
        discreteActions[0] = 2;
    }
    else if (Input.GetKey(KeyCode.E))  // Decrease B_y
    {
        discreteActions[0] = 0;
    }
    else
    {
        discreteActions[0] = 1;  // No B_y change
    }

    // Handle Constant Field Y Control
    if (Input.GetKey(KeyCode.A))  // Increase constantFieldY
    {
        discreteActions[1] = 2;
    }
    else if (Input.GetKey(KeyCode.D))  // Decrease constantFieldY
    {
        discreteActions[1] = 0;
    }
    else
    {
        discreteActions[1] = 1;  // No constantFieldY change
    }
}
}
