// Stand-in for UnityEngine.Animator: no animation is played. It keeps the state it was told to play
// and its parameters; the state's time runs while the animator is enabled and active (Time.time,
// times speed) or by Update(dt). Clip lengths aren't known: every state lasts StateLength seconds.
// Animation events are not raised.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int hash;

		public float normalizedTime { get; internal set; }

		public float length { get; internal set; }

		public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
	}

	public sealed class Animator : Behaviour
	{
		/// <summary>Stand-in only: the length in seconds given to every state.</summary>
		public static float StateLength = 1f;

		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> integers = new Dictionary<int, int>();
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly HashSet<int> triggers = new HashSet<int>();
		int stateHash;
		float stateTime;
		float lastTime = Time.time;

		[SerializeField] RuntimeAnimatorController m_Controller;

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

		public float speed { get; set; } = 1f;

		public static int StringToHash(string name)
		{
			var hash = unchecked((int)2166136261);
			foreach (var c in name) hash = unchecked((hash ^ c) * 16777619);
			return hash;
		}

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }

		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }

		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

		/// <summary>A new state starts from its beginning, or from normalizedTime when given; the same state goes on.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			Advance(isActiveAndEnabled);
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (stateHash == stateNameHash) return;
				normalizedTime = 0f;
			}
			stateHash = stateNameHash;
			stateTime = normalizedTime * StateLength;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance(isActiveAndEnabled);
			return new AnimatorStateInfo { hash = stateHash, length = StateLength, normalizedTime = StateLength > 0f ? stateTime / StateLength : 1f };
		}

		public void Update(float deltaTime)
		{
			Advance(isActiveAndEnabled);
			stateTime += deltaTime * speed;
		}

		public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }

		public float GetFloat(string name) { float value; return floats.TryGetValue(StringToHash(name), out value) ? value : 0f; }

		public void SetInteger(string name, int value) { integers[StringToHash(name)] = value; }

		public int GetInteger(string name) { int value; return integers.TryGetValue(StringToHash(name), out value) ? value : 0; }

		public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }

		/// <summary>Also tells whether a trigger is set: no transition consumes one here.</summary>
		public bool GetBool(string name)
		{
			bool value;
			return bools.TryGetValue(StringToHash(name), out value) ? value : triggers.Contains(StringToHash(name));
		}

		public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }

		public void ResetTrigger(string name) { triggers.Remove(StringToHash(name)); }

		void Advance(bool wasRunning)
		{
			var now = Time.time;
			if (wasRunning) stateTime += (now - lastTime) * speed;
			lastTime = now;
		}

		internal override void Activate() { Advance(false); }

		internal override void Deactivate(bool wasActive) { Advance(wasActive && enabled); }

		internal override void EnabledChanged() { Advance(!enabled && gameObject.activeInHierarchy); }
	}
}
