// Stand-in for UnityEngine.Animation, AnimationState and Animator: play state kept by name, a clip plays for its length in game time
// and its events reach the object's scripts on time. An Animator's states are clips by name; SetBool(p, true) enters the state named p.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		internal float end = float.NegativeInfinity;
	}

	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;

		public AnimationClip clip
		{
			get { return defaultClip; }
			set { defaultClip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
		}

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public bool isPlaying
		{
			get { return states.Exists(s => Time.time < s.end); }
		}

		public bool Play()
		{
			return defaultClip != null && Play(defaultClip.name);
		}

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in states) o.end = float.NegativeInfinity;
			// A clip ends after one length, whatever its wrap mode. Unity's Animation keeps a
			// looping clip playing, so isPlaying stays true there.
			s.end = Time.time + (s.clip != null ? s.clip.length : 0f);
			Engine.Cue(this, s.clip);
			return true;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { name = newName, clip = clip });
		}

		public void RemoveClip(AnimationClip clip)
		{
			states.RemoveAll(s => s.clip == clip);
		}

		public int GetClipCount() { return states.Count; }

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < states.Count; i++) yield return states[i];
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[SerializeField] List<AnimationState> states = new List<AnimationState>();
		public float speed = 1f;

		public void Play(string stateName)
		{
			AnimationState s = states.Find(x => x.name == stateName);
			if (s != null) Engine.Cue(this, s.clip);
		}
		public void SetBool(string name, bool value) { bools[name] = value; if (value) Play(name); }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public void Rebind() { bools.Clear(); }
	}
}
