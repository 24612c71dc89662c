/*
 * Holds the global touch control type and raises OnNewControlTypeChanged only when an assignment
 * actually changes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class TouchController
{
	private static TouchControlType _controlType = TouchControlType.NoSelect;

	public static TouchControlType ControlType
	{
		set
		{
			bool changed = _controlType != value;
			_controlType = value;
			if (changed)
				OnNewControlTypeChanged?.Invoke();
		}
		get
		{
			return _controlType;
		}
	}

	public static Action OnNewControlTypeChanged;
}
