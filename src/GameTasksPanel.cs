/*
 * Slide-in panel that shows up to four level tasks under a localized level header. It starts below
 * the camera and rises at a fixed speed until it passes the centre. It then waits three seconds,
 * or until the full-window button is clicked, and keeps rising. Once it is off the top it closes
 * and fires the callback given to Init once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using DG.Tweening;

public class GameTasksPanel : BaseWindow
{
	private const int SPEED = 1400;

    public tk2dUIItem AllWindowButton;
	public TextMeshController header;
    public TaskPanelNode[] taskPanels;
	
	private Transform myTransform;
	private bool _isHiding;
	private bool _isMoving;
	private System.Action _callback;

    private void Start()
	{
		myTransform = transform;
		// Movement starts right away, and _isMoving also blocks HideTaskPanel until the panel has
		// arrived.
		_isMoving = true;
		_isHiding = false;
		myTransform.parent = Camera.main.transform;
		myTransform.localPosition = new Vector3(0, -820, 39);
	}

	public void Init(TaskData tasks, System.Action callback)
	{
		_callback = callback;

		// Инициализируем нужное кол-во панелей задач и скрываем остальные.
		foreach (TaskPanelNode taskPanel in taskPanels)
			taskPanel.gameObject.SetActive(false);

		int index = taskPanels.Length - 1;
		float y = taskPanels[0].transform.localPosition.y;
		float x = taskPanels[0].transform.localPosition.x;
		// Slots are spaced evenly between the first and last panel, and the row is shifted to
		// centre the active ones. For example, four panels at x 0..600 give offsetX 200. Two tasks
		// then shift x by (4-2)*200/2 = 200, which puts them at 200 and 400, around the old centre
		// of 300.
		float offsetX = (taskPanels[index].transform.localPosition.x - taskPanels[0].transform.localPosition.x) / index;
		x += (index + 1 - Mathf.Min(tasks.Tasks.Count, 4)) * offsetX / 2;
		foreach (TaskPanelNode taskPanel in taskPanels)
		{
			taskPanel.transform.localPosition = new Vector3(x, y, -1);
			x += offsetX;
		}

		int i = 0;
		foreach (KeyValuePair<TaskType, int> kvp in tasks.Tasks)
		{
			taskPanels[i].Init(kvp.Key, kvp.Value, 0);
			taskPanels[i].gameObject.SetActive(true);
			i++;
			if (i >= 4)
				break;
		}

		header.Text = string.Format(LangManager.GetText(LangElement.LevelStartWindowHeader), AppController.GetInstance().GetCurrentReadableLevelNubmer());
		header.ChangeFont(LangManager.GetCurrentFont());
		header.Commit();
	}

	private void OnEnable()
    {
        AllWindowButton.OnClickUIItem += HideTaskPanel;
    }

    private void OnDisable()
    {
        AllWindowButton.OnClickUIItem -= HideTaskPanel;
    }

	private void HideTaskPanel(tk2dUIItem obj)
	{
		if (!_isMoving)
		{
			_isMoving = true;
			_isHiding = true;
		}
	}

    private void Update()
    {
		if (_isMoving) 
		{
			myTransform.localPosition += new Vector3(0, SPEED * Time.deltaTime, 0);
			// The climb of 820 units takes about 0.6 s. While hiding, this stop is skipped, so the
			// panel keeps moving until it passes 820.
			if ( myTransform.localPosition.y > 0 && !_isHiding )
			{
				_isMoving = false;
				StartCoroutine(HideWithTimeout(3));
			}
		}
		if (myTransform.localPosition.y > 820)
		{
			OnWindowClose();
			FireCallback();
		}
    }

    private IEnumerator HideWithTimeout(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        HideTaskPanel(AllWindowButton);
    }

	private void FireCallback()
	{
		if (_callback!=null)
		{
			_callback();
			_callback = null;
		}
	}
}
