/*
 * Shows this button only while SpringFall2017Check.IsCanShow holds, checking once a second while
 * enabled. A click asks the check to open the offer window.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class SpringFall2017Button : MonoBehaviour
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
            // Hiding the object disables it, which stops this coroutine, so nothing here shows the
            // button again.
            gameObject.SetActive(SpringFall2017Check.IsCanShow());
            yield return new WaitForSeconds(1f);
        }
    }

    private void OnEnable()
    {
        // The click is handled only while the button is enabled, so a hidden button ignores
        // clicks.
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
        SpringFall2017Check.TryOpenOfferWindow(SpringFall2017OfferShowReason.ButtonPressed);
    }
}
