using UnityEngine;
using Xunit;

// Moving (third and first person, AI): the CharacterMotor moves a CharacterController over the ground as its
// callers ask, jumps and lands.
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
	public void WalksForwardOnTheGroundAtItsMaxSpeed()
	{
		CharacterMotor motor = MakeCharacter();
		Transform t = motor.transform;
		Assert.True(motor.grounded);

		motor.inputMoveDirection = Vector3.forward;
		Engine.RunFrames(50);

		Assert.True(motor.grounded);
		Assert.Equal(0f, t.position.y, 2);
		// 6 units a second once it has sped up (0.2 s at 30 units/s²).
		Assert.InRange(t.position.z, 5f, 6f);
		Assert.Equal(6f, motor.GetComponent<CharacterController>().velocity.z, 1);

		motor.canControl = false;
		Engine.RunFrames(25);
		Assert.Equal(0f, motor.GetComponent<CharacterController>().velocity.magnitude, 2);
	}

	[Fact]
	public void JumpsToItsBaseHeightAndLandsAgain()
	{
		CharacterMotor motor = MakeCharacter();
		Transform t = motor.transform;
		motor.jumping.baseHeight = 1f;
		motor.jumping.extraHeight = 0f;

		motor.inputJump = true;
		Engine.RunFrames(2);
		Assert.False(motor.grounded);

		float top = 0;
		for (int i = 0; i < 40; i++)
		{
			Engine.RunFrames(1);
			top = Mathf.Max(top, t.position.y);
		}
		Assert.InRange(top, 0.85f, 1.1f);

		motor.inputJump = false;
		Engine.RunFrames(40);
		Assert.True(motor.grounded);
		Assert.Equal(0f, t.position.y, 2);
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

	[Fact]
	public void LegAnimatorPlaysTheWalkStatesAndCountsEachLegsSteps()
	{
		CharacterMotor motor = MakeCharacter();
		GameObject body = motor.gameObject;
		Animation a = body.AddComponent<Animation>();
		LegController legs = body.AddComponent<LegController>();
		legs.legs = new LegInfo[] { new LegInfo(), new LegInfo() };
		LegAnimator la = body.AddComponent<LegAnimator>();
		Engine.RunFrames(1);
		Assert.NotNull(a["LocomotionSystem"]);
		Assert.NotNull(a["locomotion"]);
		la.startAutomatically = true;
		Engine.RunFrames(5);
		Assert.True(a.IsPlaying("locomotion"));
		Assert.Equal(0, la.legStates[0].stepNr);

		// 6 units a second, a step every 0.75 units (three quarters of the height), left leg first.
		motor.inputMoveDirection = Vector3.forward;
		Engine.RunFrames(50);
		float walked = body.transform.position.z;
		Assert.Equal((int)(walked / 1.5f + 0.5f), la.legStates[0].stepNr);
		Assert.Equal((int)(walked / 1.5f), la.legStates[1].stepNr);
		Assert.True(la.legStates[1].stepNr >= 3);
	}
}
