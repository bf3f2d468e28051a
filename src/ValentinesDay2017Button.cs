/*
 * Keeps this button visible only while ValentinesDay2017Check.IsCanShow holds, re-checking every
 * second while enabled. A click asks the check to open the offer window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class ValentinesDay2017Button : MonoBehaviour
{
    private tk2dUIItem uiItem;

    #region Unity events

    private void Awake()
    {
        uiItem = GetComponent<tk2dUIItem>();
    }

    private IEnumerator CheckVisible()
    {
        while (true)
        {
            // A false result deactivates the object, which ends this coroutine, so the button then
            // stays hidden.
            gameObject.SetActive(ValentinesDay2017Check.IsCanShow());
            yield return new WaitForSeconds(1f);
        }
    }

    private void OnEnable()
    {
        // The click handler exists only while the button is enabled, so hidden buttons do not
        // react.
        uiItem.OnClick += TryOpenWindow;
        StartCoroutine(CheckVisible());
    }

    private void OnDisable()
    {
        uiItem.OnClick -= TryOpenWindow;
        StopCoroutine(CheckVisible());
    }

    #endregion

    private void TryOpenWindow()
    {
        ValentinesDay2017Check.TryOpenOfferWindow(ValentinesDay2017OfferShowReason.ButtonPressed);
    }
}
