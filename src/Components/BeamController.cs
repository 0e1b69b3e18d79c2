using UnityEngine;

namespace StandaloneBellTower.Components
{
    /// <summary>Draws a line between its transform and an end point, each frame. Used between a summoned minion and the portal it came from.</summary>
    public class BeamController : MonoBehaviour
    {
        public Transform endPoint;

        public LineRenderer lineRenderer;

        /// <summary>
        /// LateUpdate runs after this frame's movement and animation, so both ends of the line are
        /// current. Point 0 is this transform and point 1 is the end point.
        /// </summary>
        private void LateUpdate()
        {
            if (!lineRenderer || !endPoint)
            {
                return;
            }
            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, endPoint.position);
        }
    }
}
