/*
 * Five chip kinds, numbered 0 to 4 in declaration order, so Free is the default value.
 */
using UnityEngine;

public enum MakeWord2016OfferChipType
{
	Free,
	Default,
	Fb,
	Vk,
	Ok
}
