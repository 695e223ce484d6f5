// Stand-in for the Unity engine (not Unity): UnityEngine.AI NavMeshAgent, moving straight toward its destination (no nav mesh), with the velocity it moved at.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour, IEngineUpdate
    {
        public float speed = 3.5f, stoppingDistance;
        public bool updateRotation = true, updatePosition = true;
        [NonSerialized] bool stopped, path;
        [NonSerialized] Vector3 target;

        /// <summary>Setting it is SetDestination; the path is found at once (never pending).</summary>
        public Vector3 destination { get => path ? target : transform.position; set => SetDestination(value); }
        public bool SetDestination(Vector3 target)
        {
            this.target = target; path = true;
            return true;
        }
        public bool isStopped { get => stopped; set { stopped = value; } }
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        /// <summary>Straight-line distance to the destination; 0 without a path.</summary>
        public float remainingDistance => path ? Vector3.Distance(transform.position, target) : 0f;
        /// <summary>How fast it moved in the last frame (zero when it stood).</summary>
        public Vector3 velocity { get; private set; }

        /// <summary>Each frame: moves speed*deltaTime toward the destination (stopping at stoppingDistance) and faces the way it goes.</summary>
        public void EngineUpdate()
        {
            velocity = Vector3.zero;
            if (!path || stopped || !updatePosition || Time.deltaTime <= 0f) return;
            Vector3 pos = transform.position, to = target - pos;
            float dist = to.magnitude, step = Mathf.Min(speed * Time.deltaTime, dist - stoppingDistance);
            if (step <= 0f) return;
            Vector3 dir = to / dist;
            transform.position = pos + dir * step;
            velocity = dir * (step / Time.deltaTime);
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
