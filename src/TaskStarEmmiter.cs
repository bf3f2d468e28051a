using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// At the end of a won level, turns the moves left into stars: one a tick, each counting the shown
/// moves down and giving StarPoints points; then the level ends.
/// </summary>
public class TaskStarEmmiter : MonoBehaviour
{
    public TaskController TaskController;
    public int StarPoints = Constants.FISH_TARGET_POINTS;

    public void StartEmmision(int count, float interval, Action onFinished)
    {
        StartCoroutine(Emmit(count, interval, onFinished));
    }

    private IEnumerator Emmit(int count, float interval, Action onFinished)
    {
        for (int i = 0; i < count; i++)
        {
            yield return new WaitForSeconds(interval);
            TaskController.ReportStarEmmited();
            TaskController.ReportStarDeleted(StarPoints);
        }
        onFinished();
    }
}
