// Animals as the level's prefabs hold them: a four-legged body (CharacterController, CharacterMotor, its voice,
// Animation with the leg animator's "locomotion" group, idle and leap clips, CharacterDamage) driven by AnimalAI,
// its eyes tagged for its side (Friend: the player's dog follows him; Enemy: a wolf hunts him) and a jaw that bites
// (MeleeStrike) while the animal attacks. The level holds a dog south-west of the start and wolves further out.
using UnityEngine;

public static class AnimalsBuilder
{
	// The animals' own layer: their eyes look past their own bodies (lookFromLayerMask leaves it out).
	public const int layer = 10;

	public static void Build()
	{
		Dog(new Vector3(-50, 0, -50));
		Wolf(new Vector3(-60, 0, 70));
		Wolf(new Vector3(-64, 0, 74));
	}

	// A dog: friendly, follows the player at 3 to 8 units and barks at enemies it sees.
	public static AnimalAI Dog(Vector3 position)
	{
		AnimalAI dog = Animal("Dog", position, "Friend", 80);
		dog.minDistanceToPlayer = 3;
		dog.maxDistanceToPlayer = 8;
		dog.playerLostDistance = 60;
		dog.playerDetectionSound = new AudioClip[] { Designer.Clip("DogHappy", 1f) };
		dog.GetComponent<CharacterDamage>().isEnemy = false;
		return dog;
	}

	// A wolf: hostile, growls while closing in, barks, leaps at its prey within jumpRange and bites.
	public static AnimalAI Wolf(Vector3 position)
	{
		AnimalAI wolf = Animal("Wolf", position, "Enemy", 60);
		wolf.sightRange = 30;
		wolf.attackRange = 15;
		wolf.jumpRange = 2.5f;
		wolf.attackAngle = 20;
		wolf.growlSound = new AudioClip[] { Designer.Clip("WolfGrowl", 1.5f) };
		wolf.attackSound = new AudioClip[] { Designer.Clip("WolfSnarl", 0.6f) };
		CharacterDamage damage = wolf.GetComponent<CharacterDamage>();
		damage.score = 50;
		damage.showScoreInfo = true;
		return wolf;
	}

	static AnimalAI Animal(string name, Vector3 position, string side, float hitPoints)
	{
		GameObject body = new GameObject(name);
		body.transform.position = position;
		CharacterController controller = body.AddComponent<CharacterController>();
		controller.height = 0.8f;
		controller.radius = 0.3f;
		controller.center = new Vector3(0, 0.4f, 0);
		CharacterMotor motor = body.AddComponent<CharacterMotor>();
		motor.jumping.baseHeight = 0.8f;
		motor.jumping.extraHeight = 0.5f;
		AudioSource voice = body.AddComponent<AudioSource>();
		voice.playOnAwake = false;

		Animation animation = body.AddComponent<Animation>();
		AnimationClip sniff = Clip(animation, name + "Sniff", 3f);
		AnimationClip sit = Clip(animation, name + "Sit", 4f);
		AnimationClip leap = Clip(animation, name + "Leap", 0.8f);
		AnimationClip dieLeft = Clip(animation, name + "DieLeft", 1f), dieRight = Clip(animation, name + "DieRight", 1f);
		AnimationClip dieFront = Clip(animation, name + "DieFront", 1f), dieBack = Clip(animation, name + "DieBack", 1f);
		body.AddComponent<LegController>().motionGroups = new string[] { "locomotion" };
		body.AddComponent<LegAnimator>();

		CharacterDamage damage = body.AddComponent<CharacterDamage>();
		damage.maximumHitPoints = damage.hitPoints = hitPoints;
		damage.isRagdoll = false;
		damage.painLittle = Designer.Clip(name + "Yelp", 0.4f);
		damage.painBig = Designer.Clip(name + "Howl", 0.8f);
		damage.dieSound = new AudioClip[] { Designer.Clip(name + "Dies", 1.2f) };

		// The eyes are the animal's target point for others: tagged for its side, with a small collider to be seen.
		GameObject head = Designer.Child(body, "Head", new Vector3(0, 0.6f, 0.15f));
		head.tag = side;
		head.AddComponent<SphereCollider>().radius = 0.15f;

		GameObject jaw = Designer.Child(head, "Jaw", new Vector3(0, -0.1f, 0.35f));
		SphereCollider bite = jaw.AddComponent<SphereCollider>();
		bite.radius = 0.35f;
		bite.isTrigger = true;
		jaw.AddComponent<AudioSource>().playOnAwake = false;
		MeleeStrike strike = jaw.AddComponent<MeleeStrike>();
		strike.damage = 15;
		strike.force = 2;
		strike.continuous = true;
		strike.strikeInterval = 0.8f;
		strike.damageLayers = -1;
		strike.sounds = new AudioClip[] { Designer.Clip(name + "Bite", 0.3f) };

		AnimalAI ai = body.AddComponent<AnimalAI>();
		ai.lookFrom = head.transform;
		ai.lookFromLayerMask = ~(1 << layer);
		ai.animalMovement.walkSpeed = 2;
		ai.animalMovement.runSpeed = 6;
		ai.animalIdle.idleAnim = new AnimationClip[] { sniff, sit };
		ai.animalIdle.idleTimeThreshold = 4;
		ai.animalJumping.jumpAnim = new AnimationClip[] { leap };
		ai.animalDamage.deathFront = new AnimationClip[] { dieFront };
		ai.animalDamage.deathBack = new AnimationClip[] { dieBack };
		ai.animalDamage.deathLeft = new AnimationClip[] { dieLeft };
		ai.animalDamage.deathRight = new AnimationClip[] { dieRight };
		ai.walkSounds = new AudioClip[] { Designer.Clip(name + "Step", 0.3f) };
		ai.runSounds = new AudioClip[] { Designer.Clip(name + "Run", 0.25f) };
		ai.barkSound = new AudioClip[] { Designer.Clip(name + "Bark", 0.6f) };
		ai.panicSound = new AudioClip[] { Designer.Clip(name + "Whine", 1f) };
		foreach (Transform part in body.GetComponentsInChildren<Transform>(true)) part.gameObject.layer = layer;
		foreach (MonoBehaviour mb in body.GetComponentsInChildren<MonoBehaviour>(true)) Designer.Serialized(mb);
		return ai;
	}

	static AnimationClip Clip(Animation animation, string name, float length)
	{
		AnimationClip clip = new AnimationClip(name, length);
		animation.AddClip(clip, name);
		return clip;
	}
}
