// Stand-in for the Unity engine: an Animator that plays a controller described as states. A state
// is entered when its trigger is set (again if it is the current one), or from the default state
// while its bool holds (and left when it no longer does); it lasts its length or loops, sends its
// animation events to the components of the animator's object, gives its StateMachineBehaviours
// (one set per animator) enter and exit calls, and is followed by its next state (or the default).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class AnimatorState {
		public string Name, Trigger, Bool, Next;
		public float Length = 1;
		public bool Loop;
		public (float time, string method, string argument)[] Events = new (float, string, string)[0];
		public Type[] Behaviours = new Type[0];
	}

	public sealed class RuntimeAnimatorController {
		public string DefaultState;
		public bool IKPass;
		public List<AnimatorState> States = new List<AnimatorState>();
	}

	public struct AnimatorStateInfo {}

	public class ScriptableObject : Object {}

	public abstract class StateMachineBehaviour : ScriptableObject {
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
	}

	public sealed class Animator : Behaviour, ITick {
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		Dictionary<int, float> floats = new Dictionary<int, float>();
		Dictionary<int, bool> bools = new Dictionary<int, bool>();
		HashSet<int> triggers = new HashSet<int>();
		Dictionary<AnimatorState, StateMachineBehaviour[]> behaviours;
		AnimatorState current;
		float time;

		internal override void OnCloned() {
			floats = new Dictionary<int, float>();
			bools = new Dictionary<int, bool>();
			triggers = new HashSet<int>();
			behaviours = null;
			current = null;
		}

		public static int StringToHash(string name) {
			unchecked {
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void SetBool(int id, bool value) { bools[id] = value; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public bool GetBool(int id) { return bools.TryGetValue(id, out bool b) && b; }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public float GetFloat(int id) { return floats.TryGetValue(id, out float f) ? f : 0; }
		public void SetTrigger(int id) { triggers.Add(id); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		// There is no skeleton to turn: the look-at calls of the IK pass change nothing.
		public void SetLookAtPosition(Vector3 position) {}
		public void SetLookAtWeight(float weight, float bodyWeight = 0, float headWeight = 1, float eyesWeight = 0, float clampWeight = 0.5f) {}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour {
			return stateBehaviours().Values.SelectMany(b => b).OfType<T>().ToArray();
		}

		Dictionary<AnimatorState, StateMachineBehaviour[]> stateBehaviours() {
			if (behaviours == null)
				behaviours = (runtimeAnimatorController?.States ?? new List<AnimatorState>()).ToDictionary(s => s,
					s => s.Behaviours.Select(t => (StateMachineBehaviour)Activator.CreateInstance(t)).ToArray());
			return behaviours;
		}

		AnimatorState state(string name) {
			return runtimeAnimatorController.States.First(s => s.Name == (name ?? runtimeAnimatorController.DefaultState));
		}

		bool holds(string boolName) { return boolName != null && GetBool(StringToHash(boolName)); }

		void enter(AnimatorState next) {
			if (current != null)
				foreach (StateMachineBehaviour b in stateBehaviours()[current]) call(() => b.OnStateExit(this, new AnimatorStateInfo(), 0));
			current = next;
			time = 0;
			foreach (StateMachineBehaviour b in stateBehaviours()[current]) call(() => b.OnStateEnter(this, new AnimatorStateInfo(), 0));
		}

		static void call(Action a) {
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		void ITick.Tick() {
			RuntimeAnimatorController c = runtimeAnimatorController;
			if (c == null || !enabled) return;
			if (current == null) enter(state(null));
			AnimatorState triggered = c.States.FirstOrDefault(s => s.Trigger != null && triggers.Contains(StringToHash(s.Trigger)));
			if (triggered != null) {
				triggers.Remove(StringToHash(triggered.Trigger));
				enter(triggered);
			} else if (current.Bool != null && !holds(current.Bool)) {
				enter(state(current.Next));
			} else if (current.Name == c.DefaultState) {
				AnimatorState held = c.States.FirstOrDefault(s => s != current && holds(s.Bool));
				if (held != null) enter(held);
			}
			float from = time;
			time += Time.deltaTime * speed;
			fire(from, time);
			if (current.Loop && current.Length > 0 && time >= current.Length) {
				time -= current.Length;
				fire(0, time);
			} else if (!current.Loop && time >= current.Length) {
				enter(state(current.Next));
			}
			if (c.IKPass) foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) Engine.send(b, "OnAnimatorIK", 0);
		}

		void fire(float from, float to) {
			AnimatorState s = current;
			foreach (var e in s.Events)
				if (e.time >= from && e.time < to && from < to)
					foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) Engine.send(b, e.method, e.argument);
		}
	}
}
