/*
 * Mini top subclass that adds nothing and behaves exactly as MiniTopController.
 */
using SocialArea;
using UnityEngine;

public class MiniTopWithName : MiniTopController
{
	
}
