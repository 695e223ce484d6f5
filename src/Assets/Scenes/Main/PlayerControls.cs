/*
 * Drives the first-person player each frame from keyboard and mouse. Update reads look and
 * movement only while movement is enabled, and hotbar, drop, interact and item actions only while
 * actions are enabled; the timed interaction, the weapon swing and the camera shake advance every
 * frame either way. Item actions only set an Animator trigger and a cooldown, and the public
 * ConsumeSelectedItem, ThrowItem and ActivateAttack do the work later. The hand transform's child
 * is the held item, and ActivateItem must run after any inventory change to keep it in step with
 * the selected slot.
 */
using UnityEngine;
using System.Collections.Generic;

/* The player's input: moving, looking, jumping, the hot bar, picking up and
 * interacting, eating/using/throwing and attacking with the selected item.
 * Eat, use, throw and attack go through the Animator triggers; their animation
 * events come back through PlayerAnimCallback.
 */
public class PlayerControls : MonoBehaviour {

	/// <summary>
	/// Set in Awake; GetRef falls back to a scene search when it is called before Awake or after
	/// the object is gone.
	/// </summary>
	static PlayerControls reference;

	PlayerActor pActor;
	Inventory inv;
	Rigidbody rgb;
	AudioSource playerAudio;
	Animator anim;

	Transform camParent;
	GameObject mainCam;
	Vector3 camBasePos;
	Transform hand;
	Vector3 handBasePos;

	public float walkSpeed = 5f;
	public float runSpeed = 9f;
	public float jumpSpeed = 6f;
	public float jumpStamina = 5f;
	public float lookSpeed = 2f;
	public float interactDist = 4f;
	public float punchDist = 3.5f;
	public float punchDamage = 2f;
	public float throwSpeed = 20f;
	public float swingTime = 0.4f;
	public float swingReach = 3f;
	public float actionDelay = 0.8f;

	/// <summary>
	/// Together with runRecoverStamina this gives hysteresis: below 1 stamina the player is
	/// exhausted and cannot run until stamina climbs above 20, so between 1 and 20 the previous
	/// state holds.
	/// </summary>
	const float minRunStamina = 1f;
	const float runRecoverStamina = 20f;

	float mouseSens = 1f;
	float rotationY;

	bool movementEnabled = true;
	bool actionsEnabled = true;
	bool grounded;
	bool moving;
	bool running;
	bool exhausted;

	float nextActionTime;

	/// <summary>
	/// The interactable whose timed action is running, or null when none is; null is also what lets
	/// a new E press start one.
	/// </summary>
	Interactable actionTarget;
	float actionEndTime;

	bool swinging;
	WeaponTracer swingTracer;
	float swingStartTime;

	float shakeEndTime;
	float shakeAmount;
	float shakeSpeed;
	float nextShakeTime;
	Vector3 shakeTarget;

	int interactMask;

	static readonly KeyCode[] hotbarKeys = {
		KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5,
		KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9
	};

	public static PlayerControls GetRef(){
		if(reference == null){
			reference = FindObjectOfType<PlayerControls>();
		}
		return reference;
	}

	void Awake(){
		reference = this;

		pActor = GetComponent<PlayerActor>();
		inv = GetComponent<Inventory>();
		rgb = GetComponent<Rigidbody>();
		playerAudio = GetComponent<AudioSource>();
		anim = GetComponentInChildren<Animator>();

		camParent = transform.Find("CamParent");
		mainCam = camParent.Find("MainCamera").gameObject;
		camBasePos = mainCam.transform.localPosition;
		hand = camParent.Find("Hand");
		handBasePos = hand.localPosition;

		// The view ray hits only the Default, Ground, Actors and Water layers, so objects on any
		// other layer, such as Ignore Raycast, are passed through.
		interactMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Ground")
			| 1 << LayerMask.NameToLayer("Actors") | 1 << LayerMask.NameToLayer("Water");
	}

	void Start(){
		mouseSens = PlayerPrefs.GetFloat("mousesens", 1f);
		SetCursorMode(false);
		// Puts the initially selected item in the hand before the first frame.
		ActivateItem();
	}

	void Update(){
		if(movementEnabled){
			UpdateLook();
			UpdateMovement();
		}

		if(actionsEnabled){
			UpdateActions();
		}

		// These run even while movement or actions are disabled, so a started action still
		// finishes and a swing or shake still ends.
		UpdateInteraction();
		UpdateSwing();
		UpdateCamShake();
	}

	void UpdateLook(){
		float xRot = Input.GetAxis("Mouse X") * lookSpeed * mouseSens;
		float yRot = Input.GetAxis("Mouse Y") * lookSpeed * mouseSens;
		Vector2 delta = MouseSmoothUtil.CalcNewMouseDelta(xRot, yRot);

		// Yaw turns the whole body; pitch is kept separately, clamped to 80 degrees up or down,
		// and applied negated to the camera parent because a positive x rotation tilts the view
		// down in Unity.
		transform.Rotate(0, delta.x, 0);

		rotationY = Mathf.Clamp(rotationY + delta.y, -80, 80);
		camParent.localEulerAngles = new Vector3(-rotationY, 0, 0);
	}

	void UpdateMovement(){
		float h = Input.GetAxis("Horizontal");
		float v = Input.GetAxis("Vertical");

		Vector3 move = transform.right * h + transform.forward * v;
		// Diagonal input of 1 and 1 has a length of about 1.41 and is scaled back to 1, so moving
		// diagonally is not faster.
		if(move.magnitude > 1){
			move.Normalize();
		}
		moving = move.magnitude > 0.1f;

		//run while stamina lasts, and not again before it has recovered a bit
		float stamina = pActor.GetStamina();
		// For example, stamina falling to 0.5 sets exhausted; at 10 the player still only walks,
		// and above 20 running is possible again.
		if(stamina < minRunStamina){
			exhausted = true;
		}else if(stamina > runRecoverStamina){
			exhausted = false;
		}
		running = moving && !exhausted && Input.GetKey(KeyCode.LeftShift);

		float speed = running ? runSpeed : walkSpeed;
		// Only x and z are overwritten, so the vertical velocity from gravity or a jump carries
		// on.
		Vector3 vel = rgb.velocity;
		vel.x = move.x * speed;
		vel.z = move.z * speed;

		// grounded comes from SetGrounded; clearing it here blocks a second jump until SetGrounded
		// reports ground again.
		if(grounded && Input.GetKeyDown(KeyCode.Space)){
			vel.y = jumpSpeed;
			grounded = false;
			pActor.RemoveStamina(jumpStamina);
		}
		rgb.velocity = vel;

		if(moving){
			// Moving cancels a timed interaction, so timed actions need the player to stand still.
			StopInteraction();
		}
	}

	void UpdateActions(){
		// Keys 1 to 9 select slots 0 to 8.
		for(int i = 0; i < hotbarKeys.Length; i++){
			if(Input.GetKeyDown(hotbarKeys[i])){
				inv.SelectItem(i);
				ActivateItem();
			}
		}

		if(Input.GetKeyDown(KeyCode.Q)){
			inv.DropSelectedItem();
		}

		Interactable lookTarget = null;
		RaycastHit hit;
		if(LookRay(interactDist, out hit)){
			lookTarget = hit.collider.GetComponentInParent<Interactable>();
		}
		if(lookTarget != null){
			lookTarget.DoHighlight(gameObject);
		}

		// A new interaction starts only when no timed action is running.
		if(Input.GetKeyDown(KeyCode.E) && lookTarget != null && actionTarget == null){
			Interact(lookTarget);
		}

		// The cooldown is checked after highlighting and interacting, so only the mouse actions
		// wait for it.
		if(Time.time < nextActionTime){
			return;
		}

		if(Input.GetMouseButtonDown(1)){
			GameObject itemGO = inv.GetSelectedItem();
			if(itemGO != null){
				Item item = itemGO.GetComponent<Item>();
				// Eating takes precedence over using, and using over throwing, so an item with
				// several flags triggers only the first.
				if(item.isEdible){
					SetTrigger("Eat");
				}else if(item.isUsable){
					SetTrigger("Use");
				}else if(item.isThrowable){
					SetTrigger("Throw");
				}
			}
		}else if(Input.GetMouseButtonDown(0)){
			SetTrigger("Attack");
		}
	}

	void SetTrigger(string trigger){
		nextActionTime = Time.time + actionDelay;
		anim.SetTrigger(trigger);
	}

	/* Casts the view ray of the main camera, passing through triggers and the player's own colliders.
	 */
	bool LookRay(float dist, out RaycastHit hit){
		Vector3 origin = mainCam.transform.position;
		Vector3 dir = mainCam.transform.forward;
		// Up to eight hits are skipped: each trigger, or collider of this player, moves the origin
		// 0.05 past the hit and shortens the range by the distance covered; with dist 4 and a
		// trigger at 1.5, the next cast starts 1.55 along with 2.45 left.
		for(int i = 0; i < 8; i++){
			if(!Physics.Raycast(origin, dir, out hit, dist, interactMask)){
				return false;
			}
			if(!hit.collider.isTrigger && hit.collider.GetComponentInParent<PlayerControls>() != this){
				return true;
			}
			origin = hit.point + dir * 0.05f;
			dist -= hit.distance + 0.05f;
		}
		// After eight skips the hit is reset to its default and no hit is reported.
		hit = new RaycastHit();
		return false;
	}

	void Interact(Interactable target){
		Item item = target.GetComponent<Item>();
		if(item != null){
			// Items are picked up rather than acted on; on success ActivateItem refreshes the hand
			// in case the new item is the selected one.
			if(inv.AddItem(item.gameObject)){
				ActivateItem();
			}else{
				InfoTextDisplay.GetRef().DisplayText("Inventory is full!");
			}
			return;
		}

		if(target.StartAction(gameObject)){
			// A zero action time finishes at once; a positive one is completed by
			// UpdateInteraction once the time has passed, unless moving or StopInteraction clears
			// it first.
			if(target.GetActionTime() > 0){
				actionTarget = target;
				actionEndTime = Time.time + target.GetActionTime();
			}else{
				target.FinishAction(gameObject);
			}
		}
	}

	void UpdateInteraction(){
		if(actionTarget != null && Time.time >= actionEndTime){
			Interactable target = actionTarget;
			// The target is cleared before FinishAction so that anything the call sets on
			// actionTarget is not undone afterwards.
			actionTarget = null;
			target.FinishAction(gameObject);
		}
	}

	public void StopInteraction(){
		actionTarget = null;
	}

	public void SetEnabled(bool e){
		// Disabling the component stops Update altogether, so interaction, swing and shake stop
		// advancing as well.
		enabled = e;
		if(!e){
			StopInteraction();
			StopMoving();
		}
	}

	public void SetMovementEnabled(bool e){
		movementEnabled = e;
		if(!e){
			StopMoving();
		}
	}

	public void SetActionsEnabled(bool e){
		actionsEnabled = e;
	}

	void StopMoving(){
		moving = false;
		running = false;
		Vector3 vel = rgb.velocity;
		vel.x = 0;
		vel.z = 0;
		rgb.velocity = vel;
	}

	public void SetCursorMode(bool visible){
		Cursor.visible = visible;
		Cursor.lockState = visible ? CursorLockMode.None : CursorLockMode.Locked;
	}

	public void SetGrounded(bool g){
		grounded = g;
	}

	//0 resting, 1 walking, 2 running
	public int GetStaminaDrain(){
		// Returns 0 whenever input cannot move the player, even if moving was last left set.
		if(!enabled || !movementEnabled || !moving){
			return 0;
		}
		return running ? 2 : 1;
	}

	public GameObject GetMainCam(){
		return mainCam;
	}

	public void ResetCamera(){
		// Puts the camera back under its parent at its starting pose; UpdateCamShake does nothing
		// while the camera is parented elsewhere.
		mainCam.transform.SetParent(camParent, false);
		mainCam.transform.localPosition = camBasePos;
		mainCam.transform.localRotation = Quaternion.identity;
	}

	public void StartCamShake(float duration){
		// Defaults to 0.15 units of displacement and a new target every 0.05 seconds.
		StartCamShake(duration, 0.15f, 0.05f);
	}

	public void StartCamShake(float duration, float amount, float speed){
		shakeEndTime = Time.time + duration;
		shakeAmount = amount;
		shakeSpeed = speed;
		// Setting nextShakeTime to now picks the first target on the next UpdateCamShake.
		nextShakeTime = Time.time;
	}

	void UpdateCamShake(){
		if(mainCam.transform.parent != camParent){
			return;
		}
		Transform camTF = mainCam.transform;
		if(Time.time < shakeEndTime){
			if(Time.time >= nextShakeTime){
				nextShakeTime = Time.time + shakeSpeed;
				shakeTarget = camBasePos + Random.insideUnitSphere * shakeAmount;
			}
			// Moves halfway to the target each frame, which smooths the jumps between random
			// points; after the shake ends, the same halving eases the camera back to its base.
			camTF.localPosition = Vector3.Lerp(camTF.localPosition, shakeTarget, 0.5f);
		}else if(camTF.localPosition != camBasePos){
			camTF.localPosition = Vector3.Lerp(camTF.localPosition, camBasePos, 0.5f);
		}
	}

	/* Shows the selected inventory item in the hand and hides all others.
	 */
	public void ActivateItem(){
		GameObject selected = inv.GetSelectedItem();

		//items in hand that are no longer selected go back to the bag (hidden)
		List<Transform> held = new List<Transform>();
		// Children are copied to a list first because reparenting them while indexing the hand
		// would shift the indices.
		for(int i = 0; i < hand.childCount; i++){
			held.Add(hand.GetChild(i));
		}
		for(int i = 0; i < held.Count; i++){
			if(held[i].gameObject != selected){
				// Items in the hand are parented back to the player and hidden; the selected one
				// stays.
				held[i].SetParent(transform, false);
				held[i].gameObject.SetActive(false);
			}
		}

		// Also hides any other inventory item that is still active, wherever it is parented.
		for(int i = 0; i < inv.GetSlotCount(); i++){
			List<GameObject> items = inv.GetItemsAt(i);
			for(int j = 0; j < items.Count; j++){
				if(items[j] != selected && items[j].activeSelf){
					items[j].SetActive(false);
				}
			}
		}

		if(selected != null){
			Item item = selected.GetComponent<Item>();
			selected.transform.SetParent(hand, false);
			Transform offset = item.GetOffset();
			// The offset's local position is negated so that point lands on the hand: an offset at
			// (0, 0.3, 0) puts the item at (0, -0.3, 0).
			selected.transform.localPosition = offset != null ? -offset.localPosition : Vector3.zero;
			selected.transform.localRotation = Quaternion.identity;
			item.SetVisible();
		}
	}

	public void ConsumeSelectedItem(){
		ConsumeItem(inv.GetSelectedSlot());
	}

	public void ConsumeItem(int index){
		GameObject itemGO = inv.GetItemAt(index);
		if(itemGO == null){
			return;
		}
		Item item = itemGO.GetComponent<Item>();

		if(item.isEdible){
			for(int i = 0; i < item.consumeEffects.Length; i++){
				Item.ConsumeEffect ce = item.consumeEffects[i];
				// ApplyEffect receives duration before amount, so the Coconut's food effect
				// arrives as duration 5 and amount 3.
				pActor.ApplyEffect(ce.effectObject, ce.duration, ce.amount);
			}
			if(item.consumeSound != null){
				playerAudio.PlayOneShot(item.consumeSound);
			}

			// The item leaves its slot and is destroyed before leftovers are added, so the freed
			// slot is open to them; Unity destroys it at the end of the frame, so its fields are
			// still readable below.
			inv.RemoveItemAt(index);
			Destroy(itemGO);

			for(int i = 0; i < item.consumeLeftovers.Length; i++){
				GameObject leftover = Instantiate(item.consumeLeftovers[i], transform.position, Quaternion.identity);
				if(!inv.AddItem(leftover)){
					// A leftover that does not fit is moved 2 up and 2 ahead of the player and
					// activated in the world.
					leftover.transform.position = transform.position + Vector3.up * 2 + transform.forward * 2;
					leftover.GetComponent<Item>().Activate();
				}
			}
			ActivateItem();
		}else if(item.isUsable){
			item.Use(gameObject);
			ActivateItem();
		}
	}

	public void ThrowItem(){
		GameObject itemGO = inv.GetSelectedItem();
		if(itemGO == null || !itemGO.GetComponent<Item>().isThrowable){
			return;
		}
		// Ends any swing first so the tracer is deactivated before it is started again for the
		// throw.
		EndSwing();
		inv.RemoveItemAt(inv.GetSelectedSlot());

		Transform camTF = mainCam.transform;
		itemGO.GetComponent<Item>().Activate();
		itemGO.transform.position = camTF.position + camTF.forward;
		itemGO.transform.rotation = Quaternion.LookRotation(camTF.forward);
		// The item starts one unit in front of the camera and flies at throwSpeed along the view
		// plus 2 upward: 20 forward and 2 up with the defaults.
		itemGO.GetComponent<Rigidbody>().velocity = camTF.forward * throwSpeed + Vector3.up * 2;

		WeaponTracer tracer = itemGO.GetComponent<WeaponTracer>();
		if(tracer != null){
			// The tracer is started with true as its second argument here, where a melee swing
			// passes false.
			tracer.ActivateTracer(gameObject, true, camTF);
		}
		ActivateItem();
	}

	/* Swings the selected weapon, or punches the looked-at actor without one.
	 */
	public void ActivateAttack(){
		GameObject itemGO = inv.GetSelectedItem();
		WeaponTracer tracer = null;
		if(itemGO != null && itemGO.GetComponent<Item>().isWeapon){
			tracer = itemGO.GetComponent<WeaponTracer>();
		}

		if(tracer != null){
			EndSwing();
			swinging = true;
			swingTracer = tracer;
			swingStartTime = Time.time;
			tracer.ActivateTracer(gameObject, false, mainCam.transform);
			return;
		}

		RaycastHit hit;
		if(LookRay(punchDist, out hit)){
			Actor target = hit.collider.GetComponentInParent<Actor>();
			if(target != null){
				// Punch damage scales with attack power as a percentage: punchDamage 2 at a power
				// of 150 deals 3.
				target.RemoveHealth(punchDamage * pActor.GetATPower() / 100f, Actor.DamageType.GENERIC, gameObject, true);
				// The hit effect comes from the target's resistance entry for GENERIC damage.
				GameObject hitFX = target.GetResistance(Actor.DamageType.GENERIC).hitEffect;
				if(hitFX != null){
					Instantiate(hitFX, hit.point, Quaternion.identity);
				}
			}
		}
	}

	//the swing moves the hand out to the looked-at point and back; the weapon's tracer hits what it touches
	void UpdateSwing(){
		if(!swinging){
			return;
		}
		// t runs from 0 to 1 over swingTime; the swing ends early if the tracer is gone or the
		// weapon has left the hand, as when it is thrown, dropped or switched.
		float t = (Time.time - swingStartTime) / swingTime;
		if(t >= 1 || swingTracer == null || swingTracer.transform.parent != hand){
			EndSwing();
			return;
		}
		// sin of t times pi rises from 0 to 1 and back, moving the hand out and back: with
		// swingTime 0.4, at 0.2 seconds t is 0.5 and the hand is at (0, 0, 3).
		hand.localPosition = Vector3.Lerp(handBasePos, Vector3.forward * swingReach, Mathf.Sin(t * Mathf.PI));
	}

	void EndSwing(){
		if(swingTracer != null){
			swingTracer.DeactivateTracer();
		}
		swinging = false;
		swingTracer = null;
		// The hand returns to its base at once, whatever point the swing had reached.
		hand.localPosition = handBasePos;
	}

	public void Die(){
		// The swing ends before the component is disabled, because UpdateSwing stops running with
		// Update afterwards.
		EndSwing();
		SetEnabled(false);
	}
}
