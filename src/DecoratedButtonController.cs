/*
 * A button that shows or hides all its attached decoration objects together.
 */
using UnityEngine;

public class DecoratedButtonController : BaseButtonController
{
    public GameObject[] decor;

    public void SetDecorActive(bool isActive)
    {
        foreach (GameObject v in decor)
        {
            v.SetActive(isActive);
        }
    }
}
