/*
 * An empty BaseItem subclass; all its behaviour comes from BaseItem.
 */
using UnityEngine;

public class Hole : BaseItem
{
}
