/*
 * When the tree dies it is replaced by its dead-tree prefab at the same position and rotation,
 * parented under the dynamic object root and given this tree's scale, and then the living tree is
 * destroyed.
 */
using UnityEngine;
using System;

public class Tree : Plant
{	


	public GameObject treeDeadPrefab;



	void Awake ()
	{
		Init ();
	}

	public override void Die ()
	{
		base.Die ();
		GameObject treeDead = GameObject.Instantiate (treeDeadPrefab, transform.position, transform.rotation);

		treeDead.transform.SetParent (GameController.GetDynamicObjectParentRef ());

		TreeDead td = treeDead.GetComponent<TreeDead> ();
		td.SetScale (scale);

		// Qualified because System is also imported, which makes a bare Object ambiguous.
		UnityEngine.Object.Destroy (gameObject);

	}
}
