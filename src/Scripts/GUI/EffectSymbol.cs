using UnityEngine;
using UnityEngine.UI;

/*
 * Icon of an effect on the player, shown in the EffectGUI while the effect lasts
 */
public class EffectSymbol : MonoBehaviour {
	
	private ActorEffect effect;
	private Image image;
	
	void Awake () {
		image = GetComponentInChildren<Image>();
	}
	
	public void SetEffect(ActorEffect ae) {
		effect = ae;
		image.sprite = ae.icon;
	}
	
	void Update () {
		//effect ended
		if (effect == null) {
			Destroy(gameObject);
		}
	}
}
