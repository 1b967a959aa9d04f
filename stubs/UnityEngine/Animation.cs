// Stand-in for the Unity engine (legacy Animation and audio: states with layer, wrap mode, speed, time and weight; a clip with no
// art lasts 1 s; an AudioSource plays until its clip's length has passed): a plain host that lets the scripts run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationClip : Object
	{
		public WrapMode wrapMode;
		/// <summary>
		/// Every clip lasts a fixed 1 s in this stub; Unity gives the real length of the clip's
		/// animation.
		/// </summary>
		public float length { get { return 1f; } }
	}

	public sealed class AnimationState
	{
		internal Animation m_owner;
		internal float m_targetWeight = 1f, m_fadeSpeed;
		internal bool m_stopWhenFaded;
		public AnimationClip clip;
		public string name;
		public int layer;
		public WrapMode wrapMode;
		public float speed = 1f;
		public float time;
		public float weight;
		public bool enabled;

		public float length { get { return clip != null ? clip.length : 1f; } }
		/// <summary>
		/// Ignored in this stub, so a state drives the whole model; Unity limits the state to the
		/// given transform and, by default, its children.
		/// </summary>
		public void AddMixingTransform(Transform mix) { }
		public void AddMixingTransform(Transform mix, bool recursive) { }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }

		internal void Tick(float dt)
		{
			if (!enabled) return;
			if (m_fadeSpeed > 0f)
			{
				weight = Mathf.MoveTowards(weight, m_targetWeight, m_fadeSpeed * dt);
				if (weight == m_targetWeight)
				{
					m_fadeSpeed = 0f;
					if (m_stopWhenFaded && weight <= 0f)
					{
						enabled = false;
						time = 0f;
						return;
					}
				}
			}
			time += dt * speed;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : m_owner.wrapMode;
			if ((mode == WrapMode.Once || mode == WrapMode.Default) && (time >= length || time < 0f))
			{
				enabled = false;
				time = 0f;
			}
			else if (mode == WrapMode.ClampForever) time = Mathf.Clamp(time, 0f, length);
		}
	}

	public sealed class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public List<AnimationClip> m_clips = new List<AnimationClip>();
		public List<string> m_clipNames = new List<string>();
		[NonSerialized] Dictionary<string, AnimationState> m_states;
		[NonSerialized] bool m_autoPlayed;

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (m_states == null)
				{
					m_states = new Dictionary<string, AnimationState>();
					for (int i = 0; i < m_clips.Count; i++) MakeState(m_clips[i], m_clipNames[i]);
					if (clip != null && !m_states.ContainsKey(clip.name)) MakeState(clip, clip.name);
				}
				return m_states;
			}
		}

		AnimationState MakeState(AnimationClip c, string name)
		{
			var s = new AnimationState { m_owner = this, clip = c, name = name, wrapMode = c.wrapMode };
			m_states[name] = s;
			return s;
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				return States.TryGetValue(name, out s) ? s : null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_clips.Add(clip);
			m_clipNames.Add(newName);
			if (m_states != null) MakeState(clip, newName);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States.Values) if (s.enabled) return true;
				return false;
			}
		}
		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		AnimationState Get(string name)
		{
			AnimationState s = this[name];
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			return s;
		}

		void StopOthers(AnimationState keep, PlayMode mode, float fade)
		{
			foreach (AnimationState s in States.Values)
			{
				if (s == keep || !s.enabled || (mode == PlayMode.StopSameLayer && s.layer != keep.layer)) continue;
				if (fade <= 0f)
				{
					s.enabled = false;
					s.time = 0f;
					s.weight = 0f;
				}
				else
				{
					s.m_targetWeight = 0f;
					s.m_fadeSpeed = Mathf.Max(s.weight, 1e-3f) / fade;
					s.m_stopWhenFaded = true;
				}
			}
		}

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = Get(animation);
			if (s == null) return false;
			StopOthers(s, mode, 0f);
			if (!s.enabled) s.time = 0f;
			s.enabled = true;
			s.weight = 1f;
			s.m_targetWeight = 1f;
			s.m_fadeSpeed = 0f;
			s.m_stopWhenFaded = false;
			return true;
		}
		public bool Play(PlayMode mode) { return clip != null && Play(clip.name, mode); }

		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState s = Get(animation);
			if (s == null) return;
			StopOthers(s, mode, fadeLength);
			Fade(s, 1f, fadeLength);
		}

		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = Get(animation);
			if (s != null) Fade(s, targetWeight, fadeLength);
		}

		static void Fade(AnimationState s, float target, float fadeLength)
		{
			if (!s.enabled)
			{
				s.enabled = true;
				s.time = 0f;
				s.weight = 0f;
			}
			s.m_stopWhenFaded = false;
			s.m_targetWeight = target;
			if (fadeLength <= 0f)
			{
				s.weight = target;
				s.m_fadeSpeed = 0f;
			}
			else s.m_fadeSpeed = Mathf.Max(Mathf.Abs(target - s.weight), 1e-3f) / fadeLength;
		}

		public void Stop()
		{
			foreach (AnimationState s in States.Values) StopState(s);
		}
		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) StopState(s);
		}
		static void StopState(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
			s.weight = 0f;
			s.m_fadeSpeed = 0f;
		}
		/// <summary>
		/// Does nothing in this stub; Unity syncs the speeds of the layer's animations.
		/// </summary>
		public void SyncLayer(int layer) { }

		internal override void EngineTick(float dt)
		{
			if (!enabled) return;
			if (!m_autoPlayed)
			{
				m_autoPlayed = true;
				if (playAutomatically && clip != null && !isPlaying) Play();
			}
			foreach (AnimationState s in new List<AnimationState>(States.Values)) s.Tick(dt);
		}
	}

	public sealed class AudioClip : Object
	{
		/// <summary>
		/// Every audio clip lasts a fixed 1 s in this stub, unlike Unity, which gives the sound's
		/// real length.
		/// </summary>
		public float length { get { return 1f; } }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public float maxDistance = 500f;
		[NonSerialized] bool m_playing;
		[NonSerialized] float m_started;

		public bool isPlaying
		{
			get
			{
				if (m_playing && !loop && clip != null && Time.time - m_started >= clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-3f)) m_playing = false;
				return m_playing && clip != null;
			}
		}
		public float time { get { return m_playing ? Time.time - m_started : 0f; } }

		public void Play()
		{
			m_playing = true;
			m_started = Time.time;
		}
		/// <summary>
		/// The delay is ignored and the sound starts at once; Unity waits the given number of
		/// samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { m_playing = false; }
		/// <summary>
		/// Pause acts as Stop here; Unity keeps the playback position to resume from.
		/// </summary>
		public void Pause() { m_playing = false; }
		/// <summary>
		/// Plays nothing in this stub; Unity plays the clip through the source.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		internal override void OnAwake()
		{
			if (playOnAwake && clip != null && enabled) Play();
		}

		// a temporary object that plays the clip and is destroyed once it has played
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length);
		}
	}
}
