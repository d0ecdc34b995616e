// Part of the stand-in for Unity's engine (UnityEngine.dll): navigation (Unity 4 keeps it in namespace UnityEngine) - an open plane, agents walk straight.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position;
	}

	public sealed class NavMesh
	{
		// Every point is on the mesh, and the mesh has no edge.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}

		public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int passableMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return false;
		}

		/// <summary>
		/// Only Unity's three built-in layer names are known; a layer the project defines gives -1
		/// here, where Unity gives its index.
		/// </summary>
		public static int GetNavMeshLayerFromName(string layerName) { return layerName == "Default" ? 0 : layerName == "Not Walkable" ? 1 : layerName == "Jump" ? 2 : -1; }
	}

	/// <summary>
	/// Empty here: agents ignore obstacles, where in Unity they avoid them or path around them.
	/// </summary>
	public class NavMeshObstacle : Behaviour
	{
	}

	// Moves its simulated position straight to the destination at its speed each frame (EngineHost.Step, after Update).
	public sealed class NavMeshAgent : Behaviour
	{
		static readonly List<NavMeshAgent> s_All = new List<NavMeshAgent>();
		[System.NonSerialized] bool m_Placed;
		Vector3 m_Position, m_Destination, m_Velocity;
		bool m_HasPath, m_Stopped;
		/// <summary>
		/// acceleration, angularSpeed, radius, height and the avoidance settings affect nothing
		/// here: the agent moves at full speed at once, turns at once and passes through other
		/// agents.
		/// </summary>
		public float speed = 3.5f, acceleration = 8f, angularSpeed = 120f, stoppingDistance, radius = 0.5f, height = 2f;
		public bool updatePosition = true, updateRotation = true;
		public int avoidancePriority = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

		public NavMeshAgent() { s_All.Add(this); }

		Vector3 Position { get { if (!m_Placed) { m_Position = transform.position; m_Placed = true; } return m_Position; } }

		public Vector3 nextPosition { get { return Position; } set { m_Position = value; m_Placed = true; } }
		public Vector3 destination { get { return m_Destination; } set { SetDestination(value); } }
		public bool hasPath { get { return m_HasPath; } }
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		public float remainingDistance { get { return m_HasPath ? Vector3.Distance(Position, m_Destination) : 0f; } }

		// As Unity 4's agent, a new destination sets an agent stopped by Stop() going again.
		public bool SetDestination(Vector3 target) { m_Position = Position; m_Destination = target; m_HasPath = true; m_Stopped = false; return true; }
		public void ResetPath() { m_HasPath = false; m_Velocity = Vector3.zero; }
		public void Stop() { m_Stopped = true; m_Velocity = Vector3.zero; }
		public void Stop(bool stopUpdates) { Stop(); }
		public void Resume() { m_Stopped = false; }
		public bool Warp(Vector3 newPosition) { m_Position = newPosition; m_Placed = true; m_HasPath = false; transform.position = newPosition; return true; }
		public void Move(Vector3 offset) { m_Position = Position + offset; if (updatePosition) transform.position = m_Position; }

		void Tick(float dt)
		{
			if (updatePosition) nextPosition = transform.position;
			Vector3 from = Position, to = m_Destination;
			m_Velocity = Vector3.zero;
			if (m_HasPath && !m_Stopped && dt > 0f)
			{
				Vector3 d = to - from;
				float step = speed * dt;
				if (d.magnitude <= Mathf.Max(step, stoppingDistance, 1e-4f)) { m_Position = d.magnitude <= step ? to : from; m_HasPath = false; }
				else m_Position = from + d.normalized * step;
				m_Velocity = (m_Position - from) / dt;
			}
			if (updatePosition) transform.position = m_Position;
			Vector3 flat = new Vector3(m_Velocity.x, 0f, m_Velocity.z);
			if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
		}

		internal static void StepAll(float dt)
		{
			s_All.RemoveAll(a => a.m_Destroyed);
			foreach (NavMeshAgent a in s_All.ToArray())
				if (a.m_Enabled && !a.m_Destroyed && a.gameObject != null && a.gameObject.IsRunning) a.Tick(dt);
		}

		internal static void Clear() { s_All.Clear(); }
	}
}
