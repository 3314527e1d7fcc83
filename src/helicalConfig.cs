/// <summary>
/// Settings of the swimmer's magnet.
/// </summary>
public static class helicalConfig
{
    // The magnet's moment: scales the NP-to-SP direction in the aligning torque.
    public static float mag_moment = 1f;
}
