/*
 * Keeps itself registered with the GameController while enabled and reports a rescue value made of
 * a base amount, a bonus while the sibling ResourceUser is burning, and an optional height bonus;
 * the user's start and end messages make the controller recompute its rescue chance.
 */
using UnityEngine;

public class RescueSign : MonoBehaviour  {

	public bool heightMulti; //add a height-based bonus to the rescue value
	public SignType signType;

	public enum SignType
	{
		STANDARD = 0,
		FLAG = 1,
		FIRE = 2
	}

	public float rescueValueBase;

	public float rescueValueActive;
	private ResourceUser resUser;

	void Awake ()
	{
		resUser = GetComponent<ResourceUser> ();
	}

	void OnEnable ()
	{
		GameController.GetRef ().RegisterRescueSing (this);
	}

	void OnDisable ()
	{
		// Unregistering is skipped when GetRef returns null.
		if (GameController.GetRef () != null) {
			GameController.GetRef ().UnRegisterRescueSing (this);
		}
	}

	public SignType GetSignType ()
	{
		return signType;
	}

	/// <summary>
	/// The name matches the messages ResourceUser.FireEvent sends to its listeners.
	/// </summary>
	public void ResourceUserStart ()
	{
		GameController.GetRef ().UpdateRescueChance ();
	}

	public void ResourceUserEnd ()
	{
		GameController.GetRef ().UpdateRescueChance ();
	}

	/// <summary>
	/// Example: base 5, an active bonus of 10 while burning, and heightMulti on at y = 30 gives 5 +
	/// 10 + 3 = 18.
	/// </summary>
	public float GetRescueValue ()
	{
		float val = rescueValueBase;
		// Because of short-circuiting, resUser is not touched when the active bonus is zero or
		// less.
		if (rescueValueActive > 0 && resUser.IsActive ()) {
			val += rescueValueActive;
		}


		if (heightMulti) {
			val += transform.position.y * 0.1f;
		}
		return val;
	}

	

}
