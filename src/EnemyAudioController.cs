/*
 * Plays enemy sounds in response to attack, engage, death, hit, chase and stop-walking handlers.
 * Most sounds go through the Play coroutine after each entry's delay, with a random pitch; the
 * walk loop starts at once. A subscription to the player's death stops the walk loop.
 */
using UnityEngine;
using System.Collections;

public class EnemyAudioController : MonoBehaviour
{
	[System.Serializable]
	public class EnemyAudio
	{
		public AudioSource source;
		public float minPitch;
		public float maxPitch;
		public bool loop;
		public float delay = 0.5f;
		public bool allowInterrupt = true;

		public bool CanPlay
		{
			// A looping sound is refused while already playing, so repeated triggers don't restart
			// it; a one-shot sound can always be requested.
			get { return source != null && (!loop || (loop && !source.isPlaying)); }
		}

		public bool CanStop
		{
			get { return source != null && source.isPlaying; }
		}

		public void Play()
		{
			if (source != null)
			{
				// With allowInterrupt false, a sound that is still playing is not restarted.
				if (allowInterrupt || !source.isPlaying)
				{
					source.loop  = loop;
					source.pitch = Random.Range (minPitch, maxPitch);

					source.Play();
				}
			}
		}

		public void Stop()
		{
			if (source != null)
			{
				source.Stop();
			}
		}
	}

	public EnemyAudio engage;
	public EnemyAudio meleeAttack;
	public EnemyAudio death;
	public EnemyAudio hit;
	public EnemyAudio walk;
	public float chanceToPlayHit = 0.10f;

	private void Start()
	{
		Stats playerStats = Player.Instance.Stats;
		playerStats.OnDied += HandlePlayerStatsOnDied;
	}

	private void OnAttack(Enemy.AttackType attackType)
	{
		switch (attackType)
		{
			case Enemy.AttackType.MeleePerfect:
			case Enemy.AttackType.MeleeSwingAndMiss:
				if (this.meleeAttack.CanPlay)
				{
					StartCoroutine(Play (this.meleeAttack));
				}
				break;
		}
	}

	private void OnEngagePlayer()
	{
		if (this.engage.CanPlay)
		{
			StartCoroutine(Play (this.engage));
		}
	}

	private void OnKilled()
	{
		if (this.death.CanPlay)
		{
			StartCoroutine(Play (this.death));
		}

		if (this.walk.CanStop)
		{
			this.walk.Stop();
		}
	}

	private void HandlePlayerStatsOnDied(Stats stats)
	{
		if (this.walk.CanStop)
		{
			this.walk.Stop();
		}
	}

	private void OnHit()
	{
		if (this.hit.CanPlay)
		{
			// With the default 0.10, about one allowed hit in ten makes a sound.
			if (Random.value < this.chanceToPlayHit)
			{
				StartCoroutine(Play (this.hit));
			}
		}
	}

	private void OnChaseObject(Transform objectTransform)
	{
		if (this.walk.CanPlay)
		{
			this.walk.Play();
		}
	}

	private void OnStopWalking()
	{
		if (this.walk.CanStop)
		{
			this.walk.Stop();
		}
	}

	/// <summary>
	/// CanPlay is checked before this delay, so Play rechecks allowInterrupt when the sound
	/// actually starts.
	/// </summary>
	private IEnumerator Play(EnemyAudio enemyAudio)
	{
		yield return new WaitForSeconds(enemyAudio.delay);

		enemyAudio.Play();
	}
}
