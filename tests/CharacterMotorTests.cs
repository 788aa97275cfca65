using UnityEngine;
using Xunit;

// Moving (third and first person, AI): the CharacterMotor climbs ladders as its callers ask (walking and jumping
// are shown by the third- and first-person tests).
public class CharacterMotorTests
{
	public CharacterMotorTests() { Engine.Reset(); }

	static CharacterMotor MakeCharacter()
	{
		CharacterMotor motor = null;
		Engine.Build(() =>
		{
			GameObject ground = new GameObject("ground");
			ground.transform.position = new Vector3(0, -0.5f, 0);
			ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);

			GameObject body = new GameObject("soldier");
			CharacterController controller = body.AddComponent<CharacterController>();
			controller.center = new Vector3(0, 1, 0);
			motor = body.AddComponent<CharacterMotor>();
		});
		Engine.RunFrames(5);
		return motor;
	}

	[Fact]
	public void ClimbsALadderWithTheVerticalInputAndNoGravity()
	{
		CharacterMotor motor = MakeCharacter();
		Transform t = motor.transform;
		motor.ladderClimbing = true;
		motor.movement.maxForwardSpeed = 2f;

		motor.inputMoveDirection = new Vector3(0, 1, 0);
		Engine.RunFrames(50);
		Assert.InRange(t.position.y, 1.8f, 2f);

		motor.inputMoveDirection = Vector3.zero;
		Engine.RunFrames(25);
		float held = t.position.y;
		Engine.RunFrames(25);
		Assert.Equal(held, t.position.y, 3);
	}
}
