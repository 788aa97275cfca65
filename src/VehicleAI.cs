using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the vehicle by writing speed and a flattened direction each frame. Patrol is the
/// top-level coroutine. It hands off to Idle, StopAttack, AttackPlayer, GoTogether and
/// SearchPlayer, each of which runs to completion before Patrol resumes.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Vehicle AI")]
public class VehicleAI : MonoBehaviour {

	public float walkSpeed = 1.0f;
	public float runSpeed = 1.0f;
	public float attackRange = 50.0f;
	public float fleeProbability = 0.0f;
	public float minFleeTime = 15.0f;
	public float shootRange = 30.0f;
	public float  dontComeCloserRange = 5.0f;
	public bool receiveEnemies = false;
	public bool shootEnemies = true;
	public bool moveTowardsEnemies = true;
	public bool searchForEnemies = true;
	public float moveOnRange = 10.0f;
	public float searchTimeMin = 15.0f;
	public float searchTimeMax = 30.0f;
	public float minDistanceToPlayer = 10.0f;
	public float maxDistanceToPlayer = 20.0f;
	public float playerLostDistance = 50.0f;
	public string waypointsGroupName = "Shared";
	public float pickNextWaypointDistance = 2.0f;

	public AudioClip[] detectionSound;
	public float detectionInterval = 10.0f;

	public AudioClip[] panicSound;
	public float panicInterval = 6.0f;
	public float panicRepathInterval = 1.0f;

	public AudioClip[] beforeShootSound;
	public float beforeShootInterval = 10.0f;

	public AudioClip[] searchSound;
	public float searchInterval = 30.0f;

	public AudioClip[] playerDeadSound;
	public float playerDeadInterval = 10.0f;

	public Transform lookFrom;
	public LayerMask lookFromLayerMask = -1;
	public LayerMask gridProjectionMask;

	[HideInInspector] public bool wasDetected;
	[HideInInspector] public bool playerDetected;
	[HideInInspector] public bool danger = false;

	[HideInInspector] public float speed;
	[HideInInspector] public Vector3 direction = Vector3.zero;

	Transform t;
	Transform target;

	public VehiclePathType usePathfinding = VehiclePathType.None;
	public float internalRepathRate = 0.5f;

	NavMeshAgent agent;

	Transform dangerEnemy;

	AutoWayPoint curWayPoint;
	
	Vector3 currentWaypoint;
	Vector3 initialPosition;
	
	float patrolPauseTime = 10.0f;
	float intuitiveSearchTime = 4.0f;
	float internalRepathTimer = -1.0f;
	/// <summary>
	/// Timers start at -1 so the first Time.time check passes and the first clip or repath happens
	/// at once.
	/// </summary>
	float detectionTimer = -1.0f;
	float panicTimer = -1.0f;
	float panicRepathTimer = -1.0f;
	float shootTimer = -1.0f;
	float beforeShootTimer = -1.0f;
	float searchTimer = -1.0f;
	float playerDeadTimer = -1.0f;

	bool wasReceived;
	bool friendly;
	string lookFromTag = "Enemy";
	bool disable;
	bool reached;
	bool playing;
	float vol;

	public virtual void Start () {

		t = transform;

		initialPosition = t.position;

		agent = gameObject.GetComponent< NavMeshAgent >();

		if(agent != null){
			// The agent only plans the path. Position and rotation come from speed and direction,
			// so the agent must not move the transform itself.
			agent.updatePosition = false;
			agent.updateRotation = false;
		}

		// The tag of lookFrom decides the side. Any tag other than "Friend" leaves friendly false,
		// so the unit acts as an enemy.
		if(lookFrom.CompareTag("Enemy")){
			friendly = false;
		}else if(lookFrom.CompareTag("Friend")){
			friendly = true;
		}

		// The tag is saved here so OnEnable can restore it if lookFrom was retagged "Flesh" while
		// disabled.
		lookFromTag = lookFrom.tag;
		vol = gameObject.GetComponent< AudioSource >().volume;
	}

	public virtual void OnEnable(){
		disable = false;
		danger = false;
		playing = false;
		currentWaypoint = transform.position;

		if(lookFrom.CompareTag("Flesh")){
			lookFrom.tag = lookFromTag;
		}

		StartCoroutine(FindPlayer());
	}

	public virtual void OnDisable(){
		disable = true;
		wasDetected = false;
	}

	public virtual void Disable(){
		CancelInvoke();
	}

	public virtual void Detonate(){
		StopAllCoroutines();
	}

	//waits for player spawn
	public virtual IEnumerator FindPlayer(){

		if(t == null){
			// This yields a bool, which Unity treats as a one-frame wait. It waits once rather
			// than until t is set.
			yield return t != null;
		}
		
		StartCoroutine(Patrol());
	}

	public virtual void Update(){
		//visualize current A* waypoint
		if (usePathfinding == VehiclePathType.AStar) {
			Debug.DrawLine (t.position, currentWaypoint, Color.blue);
		}
	}

	public virtual void FindPath(Vector3 destination){

		if(!enabled)  {
		} else if (usePathfinding == VehiclePathType.Internal) {

			//repath to avoid calculating new path every frame
			if(Time.time > internalRepathTimer){
				agent.destination = destination;
				// The jitter factor is 0.75–1.25. With rate 0.5 the next repath comes 0.375–0.625
				// s later, so many agents do not repath on the same frame.
				internalRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * internalRepathRate;
			}

			//visualize path
			for(int i = 0, len = agent.path.corners.Length; i < len; i++){
				Debug.DrawRay(agent.path.corners[i], Vector3.up * 2.0f,Color.yellow);
			}

			// Steering aims at the next path corner rather than the final destination, so the
			// vehicle follows the navmesh path.
			MoveTowards(agent.steeringTarget);

		} else if (usePathfinding == VehiclePathType.AStar) {
	
			//set destination
			SendMessage("TargetPosition", destination, SendMessageOptions.DontRequireReceiver);
			
			//define first node
			MoveTowards(currentWaypoint);

		} else {
			//rotate towards target	
			MoveTowards(destination);

		}
	}

	//set current waypoint position fom A* Liner Node
	public virtual void CurrentWaypoint(Vector3 position){
		currentWaypoint = position;
	}

	public virtual void NextWaypoint(){

		curWayPoint = LevelStatus.FindClosest(t.position,waypointsGroupName);

		if(curWayPoint != null){
			curWayPoint = PickNextWaypoint(curWayPoint);
		}
	}

	public virtual IEnumerator Patrol(){

		//find closest waypoint
		curWayPoint = LevelStatus.FindClosest(t.position,waypointsGroupName);

		while(true){

			// A lost or inactive target clears both flags, so a received target cannot keep the
			// attack branch alive.
			if(target == null || !target.gameObject.activeInHierarchy) {
				wasDetected = false;
				wasReceived = false;
			}

			//search for target in range
			if(FindClosest() != null){
				target = FindClosest().transform;
			}

			//stop patrol, find closest waypoint NOT towards danger source
			if(danger){
				yield return StartCoroutine("StopAttack");

				//attack logic when target is in line of sight
			}else if(CanSeeTarget(target, attackRange) || wasReceived){

				wasDetected = true;

				//flee with given probability
				if(Random.value <= Mathf.Clamp01(fleeProbability)){
					yield return StartCoroutine("StopAttack");

					//detection sound
				}else{
					//call other agents in range
					if(detectionSound.Length != 0){
						// Allies are alerted only when a detection clip is due. With an empty
						// detectionSound array, no SetEnemy messages are sent from here.
						if(Time.time > detectionTimer){
							StartCoroutine(MaySpeak(detectionSound,0.3f));
							detectionTimer = Time.time + Random.Range(0.75f, 1.25f) * detectionInterval;

							SendEnemy();
						}
					}

					//attack the target
					if(shootEnemies){
						yield return StartCoroutine("AttackPlayer");
					}
				}

				//check if player is detected => member of AI group
			}else 	if(friendly && !wasReceived){
				if(playerDetected  || CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance)){

				playerDetected = true;
				
					//get on a spot, follow player
					if(moveTowardsEnemies){
						yield return StartCoroutine("GoTogether");
					}

				}
			} 

			Vector3 position = Vector3.zero;

			//if no waypoints exist, stay at initial position
			if(curWayPoint == null){

				position = initialPosition;

			} else {

				position = curWayPoint.transform.position;

				//set waiting time for waypoint
				patrolPauseTime = curWayPoint.pauseTime;
			}

			//get close to waypoint
			if(Vector3.Distance(position, t.position) > pickNextWaypointDistance){

				FindPath(position);

				speed = walkSpeed;

				//pause
			}else{

				//choose next waypoint
				if(curWayPoint != null){
					curWayPoint = PickNextWaypoint(curWayPoint);
				}

				yield return StartCoroutine("Idle");
			}

			yield return null;

		}
	}

	public virtual IEnumerator Idle(){
		wasDetected = false;
		
		// Pause example: pauseTime 10 gives 7.5–12.5 s of standing still, unless a target or
		// danger ends it early.
		float timeout = Random.Range(0.75f,1.25f) * patrolPauseTime;
		
		while(timeout > 0){
			
			//search for target in range
			if(FindClosest() != null){
				target = FindClosest().transform;
			}
			
			//stop when player has been detected
			if(danger || wasReceived || CanSeeTarget(target, attackRange)) yield break;
			
			speed = 0;
			
			timeout -= Time.deltaTime;
			
			yield return null;
		}
	}

	public virtual IEnumerator StopAttack(){

		// dangerEnemy must be set before PickNextWaypoint so that waypoint choice points away from
		// this target.
		dangerEnemy = target;

		//choose opposite waypoint than target
		curWayPoint = PickNextWaypoint(curWayPoint);

		//randon flee time
		float fleeTime = Time.time + Random.Range(0.75f,1.25f) * minFleeTime;

		do{
			//search for target in range
			if(FindClosest() != null){
				target = FindClosest().transform;
			}

			//periodically play panic sound
			if(panicSound.Length != 0){
				if(Time.time > panicTimer && !playing){
					StartCoroutine(MaySpeak(panicSound,0.3f));
					panicTimer = Time.time + Random.Range(0.75f,1.25f) * panicInterval;
				}
			}

			//flee for duration only if we cannot see the target anymore
			if(Time.time > fleeTime){
				//enemy still found => play detection sound, and continue flee
				if(CanSeeTarget(target, attackRange) && !danger){
					fleeTime = Time.time + Random.Range(0.75f,1.25f) * minFleeTime;
		
					//continue patroling
				}else{

					danger = false;
					wasDetected = false;
					wasReceived = false;
					dangerEnemy = null;

					//find closest waypoint
					curWayPoint = LevelStatus.FindClosest(t.position,waypointsGroupName);

					//choose waypoint, if graph exists
					if(curWayPoint != null){
						curWayPoint = PickNextWaypoint(curWayPoint);
					}

					yield break;

				}
			}

			//set target as danger, choose opposite waypoint
			if(Time.time > panicRepathTimer || (!danger && dangerEnemy != target) || (curWayPoint != null && Vector3.Distance(curWayPoint.transform.position, t.position) < pickNextWaypointDistance)) {
			
			dangerEnemy = target;

			//pick next waypoint
			if(curWayPoint != null){
				curWayPoint = PickNextWaypoint(curWayPoint);
			}

			//set reapeat interval
			panicRepathTimer = Time.time + Random.Range(0.75f,1.25f) * panicRepathInterval;
			}

			//find path to closest waypoint and run towards it
			if(curWayPoint != null){
				// With no waypoint graph there is nowhere to flee, so the vehicle stands still
				// until the flee ends.
				speed = runSpeed;
				FindPath(curWayPoint.transform.position);
				
			}else{
				speed = 0;
			}
			
			yield return null;
		}while(true);
	}

	//try to lock around the selected enemy
	public virtual IEnumerator GoTogether(){
        // reached adds hysteresis. The vehicle approaches until closer than minDistanceToPlayer,
        // then holds until the player is beyond maxDistanceToPlayer. With 10/20 it stops at 9.9
        // and moves again only past 20.
        reached = false;

        while(true){
			//check if player is alive
			if(LevelStatus.player == null || !LevelStatus.player.playerObject.activeInHierarchy || danger){
				playerDetected = false;
				yield break;
			}

			//identify target source
			if(FindClosest() != null){
				target = FindClosest().transform;
			}

			//cancel approaching player in case played firing or resume if not detecting anymore
			if(CanSeeTarget(target, attackRange) || wasReceived){
				// A visible or received enemy ends following, so Patrol can switch to attacking.
				yield break;
			}

			//check if player is in range
			float distance = Vector3.Distance(t.position, LevelStatus.player.playerTransform.position);

			if(distance > playerLostDistance){
				playerDetected = false;
				yield break;

				//switch between walk and run speed
			}else if(distance > shootRange){
				speed = runSpeed;
			}else{
				speed = walkSpeed;
			}

			//if we can see player
			if(CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance)){

				//check the angle of the head towards the target
				Vector3 forward = t.TransformDirection(Vector3.forward);

				Vector3 targetDirection = (LevelStatus.player.playerTransform.position - t.position);
				targetDirection.y = 0;

				//target angle
				float angle = Vector3.Angle(targetDirection, forward);

				//if close enough, stand still
				if(distance < minDistanceToPlayer || (reached && distance <= maxDistanceToPlayer)){
					reached = true; 
					speed = 0;
				}

				//if not close enough to the player and if not already approaching
				if(reached ? distance > maxDistanceToPlayer : distance > minDistanceToPlayer){

					//move towards the player
					FindPath(LevelStatus.player.playerTransform.root.position);

					//when too far away, approach the player again
					if(distance > maxDistanceToPlayer){
						reached = false; 
					}
				}
				
			}else{
			
				//search for the player
				yield return StartCoroutine("SearchPlayer", LevelStatus.player.playerTransform);

				// After a search the vehicle approaches fully again rather than holding position.
				reached = false;

			}

			yield return null;

		}
	}

	//check if object is in line of sight of the this automation unit
	public virtual bool CanSeeTarget(Transform target, float distanceToTarget){

		//if object is off, or doesnt exists
		if(target == null || !target.gameObject.activeInHierarchy) return false;

		//check if object is in distance
		if(Vector3.Distance(t.position, target.position) > distanceToTarget)return false;

		RaycastHit hit = new RaycastHit();

		// The line must hit the target's own transform. A target whose collider is not in
		// lookFromLayerMask, or that sits on a child collider, never counts as seen.
		if(Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && hit.transform == target){

			return true;
		}

		return false;
	}

	public virtual void Danger(){
		danger = true;
	}

	//send detected enemy
	public virtual void SendEnemy(){
		
		//send all agents in range =>controlled players
		Collider [] colliders = Physics.OverlapSphere(t.position, attackRange, lookFromLayerMask);

		for(int i = 0;i < colliders.Length;i ++){

			// Only units of the same side are alerted, and this unit's own lookFrom is skipped.
			// The message goes to the root, where SetEnemy is expected.
			if(colliders[i].CompareTag(!friendly ? "Enemy" : "Friend") && colliders[i].transform != lookFrom){
				colliders[i].transform.root.SendMessage("SetEnemy", target, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public virtual IEnumerator SetEnemy(Transform enemy){

		// The one-second delay lets the receiver react with a lag. The checks below run after the
		// delay, against the state at that time.
		yield return new WaitForSeconds(1);

		if(!receiveEnemies) yield break;
		if(enemy == null) yield break;
		// A receiver that already has a live target keeps it. ForceEnemy overrides this.
		if(target != null && target.gameObject.activeInHierarchy) yield break;

		target = enemy;
		wasReceived = true;

	}

	public virtual IEnumerator ForceEnemy(Transform enemy){
		yield return new WaitForSeconds(1);

		target = enemy;
		wasReceived = true;
	}

	public virtual IEnumerator AttackPlayer(){

		do{
			//target source destroyed?
			if(danger){
				yield break;

			}else if(target == null || !target.gameObject.activeInHierarchy){
				
				//play sound when the target is lost
				if(playerDeadSound.Length != 0){
					if(Time.time > playerDeadTimer){
						StartCoroutine(MaySpeak(playerDeadSound,0.3f));
						playerDeadTimer = Time.time + Random.Range(0.75f,1.25f) * playerDeadInterval;
					}
				}
				
				//stop pursuing
				yield break;
			}

			//search for target in range
			if(FindClosest() != null){
				target = FindClosest().transform;
			}

			//calculate distance to target
			float distance = Vector3.Distance(t.position, target.position);

			//target in range or received from another agent
			if(distance <= attackRange || wasReceived){
				
				//check if target is visible
				if(CanSeeTarget(target, attackRange)){
					wasDetected = true;

					//check player angle
					Vector3 forward = t.TransformDirection(Vector3.forward);

					Vector3 dir = target.position - t.position;
					dir.y = 0;

					//target angle
					float angle = Vector3.Angle(dir, forward);


					// Coming within moveOnRange permanently enables approaching and searching for
					// this component, even if they were disabled in the inspector.
					if(distance < moveOnRange){

						//unlock movement once within moveOnRange
						if(!moveTowardsEnemies || !searchForEnemies){
							moveTowardsEnemies = true;
							searchForEnemies = true;
						}
					}

					//escape if too close
					if(distance < 2){
						// Inside 2 units the vehicle backs away along the target-to-self line. For
						// example, at distance 1.5 it steers toward a point 0.75 units further
						// from the target. Only the direction is used.
						Vector3 forwardPos = t.position - dir * (2 - distance);

						speed = runSpeed;
						
						MoveTowards(forwardPos);

					}else if(distance < dontComeCloserRange){

						//play before shoot sound
						if(beforeShootSound.Length != 0){
							if(Time.time > beforeShootTimer){
								StartCoroutine(MaySpeak(beforeShootSound,0.1f));
								beforeShootTimer = Time.time + Random.Range(0.75f,1.25f) * beforeShootInterval;

								SendEnemy();
							}
						}
						
						RotateTowards(target.position);

						//move towards enemy
					}else if(moveTowardsEnemies){
						FindPath(target.root.position);

						//find path in navmesh or a*
						if(usePathfinding == VehiclePathType.Internal && !disable && agent.remainingDistance < pickNextWaypointDistance){
							speed = 0;
						}else{
							speed = runSpeed;
						}

						//dont approach enemy
					}else if(!moveTowardsEnemies){
						yield break;
					}

				}else{
					// Losing sight clears the received flag, so only a fresh sighting or message
					// restarts the attack.
					wasReceived = false;
					
					if(searchForEnemies) {
						yield return StartCoroutine("SearchPlayer", target);
					}

					//stop pursuit if the target is still not visible
					if(!CanSeeTarget(target, attackRange)){
						yield break;
					}

				}
			}else{
				yield break;
			}

			yield return null;

		}while(true);
	}

	public virtual IEnumerator SearchPlayer(Transform _object){

		// Searching for the current target lasts searchTimeMin–searchTimeMax. Any other object,
		// such as the player for friendly units, gets 60–120 s.
		float searchTime = _object == target ? Random.Range(searchTimeMin,searchTimeMax) : Random.Range(60,120);
		// Example: searchTime 20 and intuitiveSearchTime 4 give a limit of about 16. The target's
		// live position is tracked for roughly the first 4 s, then the last known position is
		// kept.
		float searchTimeLimit = searchTime - Random.Range(0.8f,1.25f) * intuitiveSearchTime;

		Vector3 pos = Vector3.zero;

		//search for random amount of time
		do{

			//cancel search if the chased object is lost
			if(_object == null || !_object.gameObject.activeInHierarchy || danger) {
				yield break;
			}

			//if the player is visible, stop approaching him. it is easier to see player than random object, therefore dont search for random object then when player is visible
			if(friendly && _object == LevelStatus.player.playerTransform && 
				(CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance) || Vector3.Distance(t.position, LevelStatus.player.playerTransform.position) > playerLostDistance)){
				yield break;
			}
			
			//search for target in range
			if(FindClosest() != null){
				target = FindClosest().transform;
			}
			
			//allow case that the player is not visible LOS wise, but other objects may be
			if(CanSeeTarget(target, attackRange)) {
				yield break;
			}

			//check if this object is the one to search
			if(_object == target){
				//follow the target's position until the intuitive search time has elapsed
				if(searchTime > searchTimeLimit){

					//get the nearest player/dead enemy and go around his coords
					pos = target.root.position;
				}
			}else{
				pos = LevelStatus.player.playerTransform.root.position;
			}

			//play random searching sound during the search duration
			if(_object == target && searchSound.Length != 0){
				if(Time.time > searchTimer && !playing){
					StartCoroutine(MaySpeak(searchSound,0.5f));
					searchTimer = Time.time + Random.Range(0.75f,1.25f) * searchInterval;
				}
			}

			FindPath(pos);

			//find path in navmesh or a*
			if(usePathfinding == VehiclePathType.Internal && agent.remainingDistance < pickNextWaypointDistance){
				speed = 0;
			}else{
				speed = runSpeed;
			}
			
			searchTime -= Time.deltaTime;

			yield return null;

		}while(searchTime > 0);
	}
	
	public virtual void RotateTowards(Vector3 position){

		//stop movement
		speed = 0;
		
		// Speed is zeroed so that only the facing changes.
		direction = position - t.position;
		direction.y = 0;
	}
	
	public virtual void MoveTowards(Vector3 position){
		
		direction = position - t.position;
		direction.y = 0;
	}
	
	//choose next location
	public virtual AutoWayPoint PickNextWaypoint(AutoWayPoint currentWaypoint){
		
		//flee to opposite waypoint if an enemy is the danger source
		Vector3 dangerLook = danger || dangerEnemy == null ? t.TransformDirection(Vector3.forward) : t.position - dangerEnemy.position;
		
		// If no candidate qualifies, the current waypoint is returned unchanged.
		AutoWayPoint nextWaypoint = currentWaypoint;
		float minOppositeDist = 1000000.0f;
		float maxLookDot = -10;
		
		//check all waypoints connected to current waypoint
		for(int i = 0;i < (!danger && dangerEnemy == null ? currentWaypoint.connected.Count : LevelStatus.waypoints.Count);i ++){
			
			//selct waypoind depending on use
			AutoWayPoint  candidate = !danger && dangerEnemy == null ? currentWaypoint.connected[i] : LevelStatus.waypoints[i];
			
			if(candidate == null) continue;
			
			//get coords
			Vector3 candidatePosition = candidate.transform.position;
			
			//enemy waypoint isnt the one we are at
			if(candidate == currentWaypoint) {
				continue;
			}

			//keep away from the water surface
			if(danger && candidatePosition.y <= LevelStatus.underwaterScript.waterLevel){
				continue;
			}

			//if no enemy is seen but only danger source
			if(danger && dangerEnemy == null){

				//check the distance
				float dist = Vector3.Distance(candidatePosition, t.position);

				if(dist < minOppositeDist){
					minOppositeDist = dist;
					nextWaypoint = candidate;
				}
				
				//if enemy is present, choose flee direction opposing to the enemy
			}else{

				//get viewing direction difference between given looking direction (forward) and target direction (node) in normalized space (0 .. 1)
				Vector3 dir = Vector3.Normalize(candidatePosition - t.position);
				
				//choose node with nearest viewing direction to the target
				float dot = Vector3.Dot(dir, dangerLook);
				
				//if the waypoint is found, set it as next waypoint
				if(dot > maxLookDot){
					maxLookDot = dot;
					nextWaypoint = candidate;
				}
			}
		}
		
		//return next waypoint
		return nextWaypoint;
	}

	public virtual GameObject FindClosest() {

		//collect enemies
		System.Collections.Generic.List<GameObject> objectsInRange = new System.Collections.Generic.List<GameObject>();

		// Enemies look for the player and all "Friend" objects. Friendly units look for all
		// "Enemy" objects. Tags are re-queried on every call.
		if(!friendly){

			if(LevelStatus.player != null){
				objectsInRange.Add(LevelStatus.player.playerObject);
			}

			GameObject [] controlledObjects = GameObject.FindGameObjectsWithTag("Friend");

			for(int i = 0;i < controlledObjects.Length;i ++){
				objectsInRange.Add(controlledObjects[i]);
			}

		}else{

			GameObject [] enemyObjects = GameObject.FindGameObjectsWithTag("Enemy");

			for(int i = 0;i < enemyObjects.Length;i ++){
				objectsInRange.Add(enemyObjects[i]);
			}
		}

		GameObject closest = null;
		float distance = Mathf.Infinity;

		{
			Vector3 position = t.position;
		
			for (int i = 0; i < objectsInRange.Count; i++) {
				// Iterate through them and find the closest one
				Vector3 diff = (objectsInRange[i].transform.position - position);

				// Comparing squared distances keeps the same order as real distances without a
				// square root.
				float curDistance = diff.sqrMagnitude;

				// The cheap distance test runs first, so the raycast in CanSeeTarget only runs for
				// candidates that would be closer. Only visible objects within attackRange can be
				// returned, and null means none.
				if (curDistance < distance && CanSeeTarget(objectsInRange[i].transform, attackRange)) {

					closest = objectsInRange[i];

					distance = curDistance;
				}
			}
		}

		return closest;
	}

	public virtual IEnumerator MaySpeak(AudioClip[] sound, float delay){

		if(sound.Length == 0) yield break;
		yield return new WaitForSeconds(delay);
		
		//say random sound, but dont interrupt currently played one
		if(!playing){
			
			playing = true;
			
			gameObject.GetComponent< AudioSource >().clip = sound[Random.Range(0,sound.Length)];
			gameObject.GetComponent< AudioSource >().volume = vol;

			gameObject.GetComponent< AudioSource >().Play();

			// The flag stays set for the full clip length, which blocks other voice requests until
			// then.
			yield return new WaitForSeconds(gameObject.GetComponent< AudioSource >().clip.length);
			
			playing = false;
			
		}
	}


	public virtual Vector3 GridProjection(Vector3 target, float gridProjectionDist){
		RaycastHit hitInfo = new RaycastHit();

		//get terrain height from the position of the target
		if (Physics.Raycast (target, -Vector3.up, out hitInfo, gridProjectionDist,gridProjectionMask.value)) {
			
			Debug.DrawRay(target,-Vector3.up * hitInfo.distance ,Color.cyan);
			
			return hitInfo.point;
		} else {

			return target;
		}	
	}

}
