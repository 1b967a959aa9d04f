/*
 * Checks that moving a tagged CharacterController into a trigger volume enables a listed Light,
 * which the test setup starts switched off.
 */
using UnityEngine;
using Xunit;

public class SignalTests : GameTest
{
	// J32: the player walks into a TriggerBehaviourEnabler, which switches its behaviours on and its collider off
	[Fact]
	public void TriggerBehaviourEnablerSwitchesBehavioursWhenThePlayerWalksIn()
	{
		var lamp = Make("Lamp", typeof(Light));
		// Starting the light disabled lets the final assertion show that the enabler turned it on.
		lamp.GetComponent<Light>().enabled = false;
		var trigger = Make("Trigger");
		var enabler = trigger.AddComponent<TriggerBehaviourEnabler>();
		trigger.collider.isTrigger = true;
		((BoxCollider)trigger.collider).size = new Vector3(2f, 2f, 2f);
		enabler.behaviours = new Behaviour[] { lamp.GetComponent<Light>() };
		var player = Make("Player", typeof(CharacterController));
		player.tag = "Player";
		player.transform.position = new Vector3(0f, 0f, -5f);

		Host.RunFrames(2);
		// Frames run before the move show that nothing fires while the player stays outside.
		Assert.False(lamp.GetComponent<Light>().enabled);
		player.GetComponent<CharacterController>().Move(new Vector3(0f, 0f, 5f));
		Host.RunFrames(2);

		Assert.True(lamp.GetComponent<Light>().enabled);
		Assert.False(trigger.collider.enabled);
		Assert.Empty(errors);
	}
}
