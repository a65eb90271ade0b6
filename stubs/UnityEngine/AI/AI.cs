// Stand-in for the Unity engine: navigation (UnityEngine.AI). No navmesh is baked: the whole world is one walkable area, paths are straight lines and agents keep the settings given them.
namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, HighQualityObstacleAvoidance = 4 }

    public struct NavMeshHit
    {
        public Vector3 position;
        public int mask;
    }

    public struct OffMeshLinkData
    {
        public Vector3 startPos;
        public Vector3 endPos;
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// The nearest point of the navmesh: every point is on it, in the walkable area (area 0, mask 1).
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, mask = 1 };
            return (areaMask & 1) != 0;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        private Vector3 destinationValue;

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public bool autoBraking = true;
        public bool autoRepath = true;
        public bool autoTraverseOffMeshLink = true;
        public bool updateRotation = true;
        public int areaMask = NavMesh.AllAreas;
        public int agentTypeID;
        public int avoidancePriority = 50;
        public float baseOffset;
        public float radius = 0.5f;
        public float height = 2f;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public Vector3 velocity;
        public NavMeshPath path = new NavMeshPath();

        /// Setting it lays a straight path from the agent to it.
        public Vector3 destination
        {
            get { return destinationValue; }
            set
            {
                destinationValue = value;
                path = new NavMeshPath { corners = new Vector3[] { transform.position, value } };
            }
        }

        public bool hasPath { get { return path.corners.Length > 0; } }

        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destinationValue) : 0f; } }

        public bool isOnNavMesh { get { return isActiveAndEnabled; } }

        /// No off-mesh link is baked, so the agent is never on one.
        public bool isOnOffMeshLink { get { return false; } }

        public OffMeshLinkData currentOffMeshLinkData { get { return default(OffMeshLinkData); } }

        public void ResetPath()
        {
            path = new NavMeshPath();
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
    }
}
