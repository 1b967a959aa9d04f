/*
 * A scripted wake-up after OnRoomCleared. It plays this object's animation and door sounds, waits,
 * then walks the robot, invincible, to robotToWalkTo with its NavMeshAgent. Only then does it
 * enable the Enemy AI and have it detect the player.
 */
using UnityEngine;
using System.Collections;

public class WarehouseRobotWarriorEncounter : MonoBehaviour
{
    public Enemy robotWarrior;
    public Transform robotToWalkTo;
    public AudioSource doorOpen;
    public AudioSource doorAlarm;
    public float delayToAwakenRobot = 3.0f;

    private void OnRoomCleared()
    {
        StartCoroutine( WakeUpRobot() );
    }

    private IEnumerator WakeUpRobot()
    {
        animation.Play();
        doorOpen.Play();
        doorAlarm.Play();

        yield return new WaitForSeconds( delayToAwakenRobot );

        doorOpen.Stop();

        Stats stats = robotWarrior.GetComponent<Stats>();
        stats.IsInvincible = true;

        NavMeshAgent robotNavMeshAgent = robotWarrior.GetComponent<NavMeshAgent>();
        // A stopping distance of 0 lets the loop below wait for remainingDistance to reach zero.
        robotNavMeshAgent.stoppingDistance = 0;
        robotNavMeshAgent.speed = robotWarrior.walkSpeed;
        robotNavMeshAgent.SetDestination( robotToWalkTo.position );
        robotWarrior.gameObject.SendMessage( "OnWalkForward", robotToWalkTo );

        yield return new WaitForSeconds( 1.0f );

        float timer = 0;
        // Ends when the agent reports arrival or after 6 seconds, so a blocked path still hands
        // the robot over.
        while( robotNavMeshAgent.remainingDistance > float.Epsilon && timer < 6.0f )
        {
            timer += Time.deltaTime;
            yield return null;
        }

        stats.IsInvincible = false;
        robotWarrior.enabled = true;
        robotWarrior.PlayerDetected();
    }
}
