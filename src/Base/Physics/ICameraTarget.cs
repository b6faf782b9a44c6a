using UnityEngine;

namespace Base.Physics
{
    /// <summary>
    /// What the follow camera tracks.
    /// </summary>
    public interface ICameraTarget
    {
        Vector3 position { get; }
        float AvHorizontalSpeed { get; }
        bool OnFloor { get; }
        bool ShouldTrack { get; }
    }
}
