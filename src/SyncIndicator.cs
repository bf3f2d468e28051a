using UnityEngine;

/// <summary>
/// Map corner indicator of a running sync: a spinner while it runs, then the result for a moment.
/// </summary>
public class SyncIndicator : MonoBehaviour
{
    private const float RESULT_TIME = 2f;

    [SerializeField]
    private GameObject _progress;

    [SerializeField]
    private GameObject _success;

    [SerializeField]
    private GameObject _fail;

    public void ShowIndicator()
    {
        CancelInvoke("HideResult");
        _progress.SetActive(true);
        _success.SetActive(false);
        _fail.SetActive(false);
    }

    public void HideIndicator(bool success)
    {
        _progress.SetActive(false);
        _success.SetActive(success);
        _fail.SetActive(!success);
        Invoke("HideResult", RESULT_TIME);
    }

    private void HideResult()
    {
        _success.SetActive(false);
        _fail.SetActive(false);
    }
}
