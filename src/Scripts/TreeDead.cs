using UnityEngine;

//the fallen trunk a Tree leaves behind, as big as the tree was
public class TreeDead : MonoBehaviour
{
	public void SetScale (float scale)
	{
		transform.localScale = Vector3.one * scale;
	}
}
