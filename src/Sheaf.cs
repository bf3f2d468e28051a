/*
 * A plain field item with no behaviour of its own.
 */
using UnityEngine;

public class Sheaf : BaseItem {

	public Sheaf() : base() {
	}
}
